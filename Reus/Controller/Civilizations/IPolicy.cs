using System;

namespace Reus.Controller.Civilizations {
    /// <summary>
    /// Interface for a policy applied to civilizations.
    /// </summary>
    public interface IPolicy : IController {

        /// <summary>
        /// Gets or sets the drift of the policy.
        /// </summary>
        /// <value>The drift.</value>
        float Drift { get; set; }

        /// <summary>
        /// Gets or sets the work force.
        /// </summary>
        /// <value>The work force.</value>
        float WorkForce { get; set; }

        /// <summary>
        /// Updates the drift.
        /// </summary>
        /// <returns>System.Single.</returns>
        float UpdateDrift();
    }
}
