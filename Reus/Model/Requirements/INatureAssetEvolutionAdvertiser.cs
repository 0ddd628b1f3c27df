using System;
using Reus.Settings.Model;

namespace Reus.Model.Requirements
{
    /// <summary>
    /// Class used for showing the evolution progress via tooltip. 
    /// When a nature asset is near enough to an evolution
    /// (looks for invalid requirements via <see cref="IAssetRequirement"/>), it gets added
    /// to a list of these. This interface is an abstraction
    /// of this class so <see cref="IAssetRequirement.CreateEvolutionValidator"/>
    /// doesn't need a reference for the client assembly.
    /// </summary>
    public interface INatureAssetEvolutionAdvertiser : IDisposable
    {
        bool IsAvailable { get; }

        /// <summary>
        /// The target definition this advertiser reports progress toward.
        /// </summary>
        NatureAssetDefinition EvolutionDefinition { get; }

        /// <summary>
        /// Handlers must re-read IsAvailable, because the event carries no new state.
        /// </summary>
        event EventHandler IsAvailableChanged;

        /// <summary>
        /// Text shown in the evolution progress tooltip.
        /// </summary>
        string Tooltip { get; }
    }
}
