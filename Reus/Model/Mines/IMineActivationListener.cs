/*
 * A disposable listener that raises an event when a mine's activation state changes.
 */
using System;

namespace Reus.Model.Mines
{
    public interface IMineActivationListener : IDisposable
    {
        event EventHandler ActivationStateChanged;
    }
}
