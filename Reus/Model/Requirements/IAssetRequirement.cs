using System.Collections.Generic;
using Reus.Settings.Model;

namespace Reus.Model.Requirements
{
    /// <summary>
    ///   A requirement, takes the definition of a <see cref = "IAsset" />
    ///   and checks if a certain condition is met.
    ///   Besides that it's able to check for other requirement constellations.
    /// </summary>
    public interface IAssetRequirement
    {
        /// <summary>
        ///   Given the definition, checks if the requirements are met to create a generic instance
        ///   of an <see cref = "Asset" />.
        /// </summary>
        /// <param name = "definition">The definition used.</param>
        /// <param name="patch">The patch at which this is supposed to happen.</param>
        /// <param name="planet">The planet at which this is supposed to happen.</param>
        /// <param name="existingInstance">
        ///   Requirements are used with some flexibility,
        ///   also checking evolution environment ("Make sure it can live here").
        ///   If the instance exists, it gets passed along to evaluate it.
        ///   This also goes for instance definitions.<value>Null</value> if
        ///   a new instance is created.
        /// </param>
        FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance);

        /// <summary>
        /// Initializes the listener that connects the dots.
        /// </summary>
        IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet);

        /// <summary>
        /// Creates the evolution validator, the basis for the evolution progress bar.
        /// Validates if an asset has progressed enough to be able to evolve,
        /// according to its requirements.
        /// </summary>
        IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution);

        /// <summary>
        ///   Child requirements.
        /// </summary>
        IEnumerable<IAssetRequirement> ChildRequirements { get; }
    }
}
