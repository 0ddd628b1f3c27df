/*
 * Can be triggered by arguments or by name, and raises Triggered.
 */
using System;

namespace Reus.Model
{
    internal interface ITriggerable
    {
        event EventHandler<TriggeredEventArgs> Triggered;

        void Trigger(TriggeredEventArgs args);

        void Trigger(string name);
    }
}
