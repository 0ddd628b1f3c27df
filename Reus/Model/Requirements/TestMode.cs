using System;

namespace Reus.Model.Requirements
{
    /// <summary>
    /// Used for testing outcome of a <see cref="IAssetRequirement"/>.
    /// </summary>
    [Flags]
    public enum TestMode
    {
        /// <summary>
        /// Normal behavior.
        /// </summary>
        Creation = 1,
        /// <summary>
        /// Instance in question even works if only the requirements for its existence are met.
        /// </summary>
        StayAlive = 2,
        /// <summary>
        /// Either set.
        /// </summary>
        Both = Creation | StayAlive
    }
}
