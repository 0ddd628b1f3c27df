using System;

namespace Reus.Model.Requirements
{
    /// <summary>
    /// A small class to glue the dots between the asset being checked
    /// and the requirement making the check. Contains an event that asset
    /// or whatever watches for in this case the checked asset being destroyed.
    /// </summary>
    public interface IDeathConnector : IDisposable
    {
        bool IsValid { get; }

        /// <summary>
        /// Raised when IsValid changes; handlers must re-read IsValid, since the event arguments
        /// carry no value.
        /// </summary>
        event EventHandler IsValidChanged;
    }
}
