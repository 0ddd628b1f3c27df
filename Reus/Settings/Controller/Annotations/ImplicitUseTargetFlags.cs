/*
 * Combinable bit flags naming implicit-use targets.
 */
using System;

namespace Reus.Settings.Controller.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// Value 3, Itself and Members together.
        /// </summary>
        WithMembers = Itself | Members
    }
}
