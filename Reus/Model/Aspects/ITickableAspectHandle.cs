/*
 * An aspect handle that is also ticked with the time since activation.
 */
using System;

namespace Reus.Model.Aspects
{
    public interface ITickableAspectHandle : IAspectHandle
    {
        bool Tick(TimeSpan timeSinceActivation);
    }
}
