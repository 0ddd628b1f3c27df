/*
 * A disposable per-patch match flag that raises an event when it changes.
 */
using System;

namespace Reus.Model.AssetRules.Foreach.Matches
{
    public interface IPatchMatcherHandle : IDisposable
    {
        event EventHandler IsMatchChanged;
        bool IsMatch { get; }

    }
}
