/*
 * A provider makes a disposable per-patch handle that returns the patches in range and raises
 * RangeChanged.
 */
using System;

namespace Reus.Model.AssetRules
{
    public interface IRangeProvider
    {
        bool IncludeSelf { get; }
        IRangeProviderHandle CreateHandle(Patch patch);
    }

    public interface IRangeProviderHandle : IDisposable
    {
        Patch Source { get; }

        Patch[] GetRange();
        event EventHandler RangeChanged;
    }
}
