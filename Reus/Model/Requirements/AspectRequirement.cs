/*
 * Growth and evolution requirement on the aspects an existing nature asset carries: the number of
 * matching aspects must lie between MinCount and MaxCount. Growth is checked once, and no death
 * listener is made. For evolutions it creates an AspectEvolutionValidator, which recounts whenever
 * the asset's aspects change and reports when validity flips.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects;

namespace Reus.Model.Requirements {
    class AspectRequirement : AssetRequirement {
        [ContentSerializer]
        public string[] Aspects { get; private set; }

        [ContentSerializer(Optional = true)]
        public int MinCount { get; private set; }
        [ContentSerializer(Optional = true)]
        public int MaxCount { get; private set; }

        [ContentSerializer(Optional = true)]
        public bool OnlyActive { get; private set; }

        /// <summary>
        /// These defaults apply when the optional elements are omitted: at least one match, no
        /// upper limit, and only active aspects counted.
        /// </summary>
        public AspectRequirement() {
            MinCount = 1;
            MaxCount = int.MaxValue;
            OnlyActive = true;
        }

        public override FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance) {
            // A fresh placement, or an instance that is not a NatureAsset, has no aspects to count
            // and so always fails.
            if (existingInstance == null || !(existingInstance is NatureAsset))
                return FailureReason.Aspects;
            NatureAsset asset = (NatureAsset)existingInstance;
            // An aspect matches a listed name when the names agree and, under OnlyActive, it is
            // active; a "*" entry matches every aspect, active or not. With Aspects ["X"] and an
            // asset holding active X, inactive X and active Y, the count is 1 under OnlyActive,
            // and ["*"] counts 3.
            int matchingGenes = asset.Aspects.Count(g => Aspects.Any(gene => (gene == g.Logic.Name && (!OnlyActive || g.IsActive)) || gene == "*"));
            if (matchingGenes < MinCount || matchingGenes > MaxCount)
                return FailureReason.Aspects;
            return FailureReason.None;
        }

        public override IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet) {
            // Aspect counts are not watched for an asset that is already placed.
            return null;
        }

        public override IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution) {
            // The asset is cast to NatureAsset, so evolution validation expects one.
            return new AspectEvolutionValidator((NatureAsset)asset, Aspects, MinCount, MaxCount, OnlyActive);
        }
    }

    class AspectEvolutionValidator : IDeathConnector {
        private readonly NatureAsset asset;
        private readonly string[] aspects;
        private readonly int minCount;
        private readonly int maxCount;
        private readonly bool onlyActive;
        private int presentCount;
        private bool isValid;

        public AspectEvolutionValidator(NatureAsset asset, string[] aspects, int minCount, int maxCount, bool onlyActive) {
            this.asset = asset;
            this.aspects = aspects;
            this.minCount = minCount;
            this.maxCount = maxCount;
            this.onlyActive = onlyActive;
            // presentCount starts at 0, so a count of 0 makes the PresentCount setter return
            // without touching IsValid; IsValid is therefore assigned here explicitly. No one has
            // subscribed yet, so this first assignment is not observed.
            PresentCount = CalculatePresentCount();
            IsValid = presentCount >= minCount && presentCount <= maxCount;
            asset.Aspects.Changed += OnAspectsChanged;
        }

        private int CalculatePresentCount() {
            return asset.Aspects.Count(g => aspects.Any(gene => (gene == g.Logic.Name && (!onlyActive || g.IsActive)) || gene == "*"));
        }

        private void OnAspectsChanged(object sender, EventArgs e) {
            PresentCount = CalculatePresentCount();
        }

        public bool IsValid {
            get { return isValid; }
            private set {
                if (isValid == value)
                    return;
                isValid = value;
                EventHandler handler = IsValidChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsValidChanged;

        private int PresentCount {
            get { return presentCount; }
            set {
                if (presentCount == value)
                    return;
                presentCount = value;
                // Every count change re-evaluates the range, and IsValid raises its event only
                // when the outcome flips.
                IsValid = presentCount >= minCount && presentCount <= maxCount;
            }
        }

        /// <summary>
        /// After unsubscribing, later aspect changes no longer trigger recounts.
        /// </summary>
        public void Dispose() {
            asset.Aspects.Changed -= OnAspectsChanged;
        }
    }
}
