/*
 * Composite requirement that passes only when every child passes, plus an extension that flattens
 * a requirement tree. Growth checks stop at the first failing child. Listeners and evolution
 * validators are built for each child and combined into one AndDeathConnector.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Extensions;

namespace Reus.Model.Requirements {
    public class And : AssetRequirement, IGenericAssetRequirement {
        [ContentSerializer(FlattenContent = true)]
        public IAssetRequirement[] Requirements { get; set; }

        public override FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance) {
            // Children are checked in array order, so the first failing child's reason is the one
            // reported; an empty array passes.
            foreach (IAssetRequirement requirement in Requirements) {
                FailureReason result = requirement.CheckGrowthRequirements(definition, planet, patch, existingInstance);
                if (result != FailureReason.None)
                    return result;
            }

            return FailureReason.None;
        }

        public override IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet) {
            // Creation-only requirements never watch for later changes.
            if (OnlyCheckOnCreation)
                return null;

            // Children that return null have nothing to watch and are dropped; when all of them
            // do, null is returned instead of an empty combined connector.
            IDeathConnector[] connectors = Requirements
                .Select(s => s.InitializeListener(definition, patch, planet))
                .NotNull()
                .ToArray();

            if (!connectors.Any())
                return null;

            return new AndDeathConnector(connectors);
        }

        /// <summary>
        /// Unlike InitializeListener, this does not consult OnlyCheckOnCreation.
        /// </summary>
        public override IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution) {
            IDeathConnector[] connectors = Requirements
                .Select(s => s.CreateEvolutionValidator(asset, evolution))
                .NotNull()
                .ToArray();

            if (!connectors.Any())
                return null;

            return new AndDeathConnector(connectors);
        }

        public override IEnumerable<IAssetRequirement> ChildRequirements {
            get { return Requirements; }
        }
    }

    public static class AssetRequirementEx {
        /// <summary>
        /// Recursively gets all requirements in this composite requirement.
        /// </summary>
        public static IEnumerable<IAssetRequirement> GetRecursiveChildRequirements(this IAssetRequirement requirements) {
            IEnumerable<IAssetRequirement> nextRequirements = requirements.ChildRequirements;
            if (!nextRequirements.Any())
                return nextRequirements;
            // Direct children come first, then the descendants of each child; And(A, Not(B))
            // yields A, Not, B. A leaf yields an empty sequence.
            return nextRequirements.Concat(nextRequirements.SelectMany(r => GetRecursiveChildRequirements(r)));
        }
    }
}
