/*
 * Requirement that inverts a single child: growth passes where the child fails, and fails with the
 * configured Reason where the child passes. Listeners and evolution validators from the child are
 * wrapped in NotDeathConnector, which reports the opposite validity and forwards change events.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Requirements {
    public class Not : AssetRequirement, IGenericAssetRequirement {
        public FailureReason Reason { get; set; }

        public IAssetRequirement Requirement { get; set; }

        /// <summary>
        /// The child's own failure reason is discarded; Reason is the only failure ever reported.
        /// </summary>
        public override FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance) {
            return Requirement.CheckGrowthRequirements(definition, planet, patch, existingInstance) == FailureReason.None
                ? Reason
                : FailureReason.None;
        }

        public override IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet) {
            if (OnlyCheckOnCreation)
                return null;

            IDeathConnector connector = Requirement.InitializeListener(definition, patch, planet);
            // A child with nothing to watch leaves nothing to invert, so no connector is made.
            if (connector == null)
                return null;

            return new NotDeathConnector(connector);
        }

        public override IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution) {
            IDeathConnector connector = Requirement.CreateEvolutionValidator(asset, evolution);
            if (connector == null)
                return null;

            return new NotDeathConnector(connector);
        }

        public override IEnumerable<IAssetRequirement> ChildRequirements {
            get { yield return Requirement; }
        }

        /// <summary>
        /// Owns the wrapped connector: disposing this wrapper disposes it too.
        /// </summary>
        class NotDeathConnector : IDeathConnector {
            private IDeathConnector connector;

            public NotDeathConnector(IDeathConnector connector) {
                this.connector = connector;
                this.connector.IsValidChanged += OnIsValidChanged;
            }

            /// <summary>
            /// Every flip of the inner state is also a flip of the inverted one, so the event is
            /// re-raised with this wrapper as the sender.
            /// </summary>
            private void OnIsValidChanged(object sender, EventArgs e) {
                EventHandler handler = IsValidChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }

            public void Dispose() {
                connector.Dispose();
                connector = null;
            }

            public bool IsValid {
                get { return !connector.IsValid; }
            }

            public event EventHandler IsValidChanged;
        }
    }
}
