/*
 * Supplies a range made of every patch reached by the civilization that owns the source patch,
 * except what CityCenter yields and, unless IncludeSelf is set, the source patch itself. The
 * handle caches that range and watches the patch's Owner and the owner's Reach. Either change
 * marks the cache invalid and raises RangeChanged, so rule handles call GetRange again. Dispose
 * drops both subscriptions.
 */
using System;
using System.Linq;
using Reus.Model.Civilizations;

namespace Reus.Model.AssetRules
{
    internal class CivilizationRangeAssetRangeProvider : IChallengeRangeProvider
    {
        public CivilizationRangeAssetRangeProvider()
        {
            this.IncludeSelf = false;
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public bool IncludeSelf { get; private set; }

        public IRangeProviderHandle CreateHandle(Patch patch)
        {
            return new Handle(patch, this.IncludeSelf);
        }

        private class Handle : IRangeProviderHandle
        {
            private readonly bool includeSelf;

            /// <summary>
            /// Cached result of GetRange, rebuilt on the first call after isRangeValid is cleared.
            /// </summary>
            private Patch[] range;
            private bool isRangeValid;

            /// <summary>
            /// The civilization whose Reach is subscribed. OnOwnerChanged keeps it equal to
            /// Source.Owner so the subscription can be removed later.
            /// </summary>
            private Civilization civ;

            public Handle(Patch source, bool includeSelf)
            {
                this.includeSelf = includeSelf;
                this.isRangeValid = false;

                this.Source = source;
                this.Source.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
                if (this.Source.Owner != null)
                {
                    this.civ = source.Owner;
                    this.civ.PropertyChanged[CivilizationProperties.Reach] += this.OnCivReachChanged;
                }
            }

            private void OnCivReachChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
            {
                this.OnRangeChanged();
            }

            /// <summary>
            /// Moves the reach subscription to the new owner, marks the cached range
            /// invalid and raises RangeChanged.
            /// </summary>
            private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                if (this.civ != null)
                {
                    this.civ.PropertyChanged[CivilizationProperties.Reach] -= this.OnCivReachChanged;
                }
                this.civ = this.Source.Owner;
                if (this.civ != null)
                {
                    this.civ.PropertyChanged[CivilizationProperties.Reach] += this.OnCivReachChanged;
                }
                this.OnRangeChanged();
            }

            public void Dispose()
            {
                if (this.civ != null)
                {
                    this.civ.PropertyChanged[CivilizationProperties.Reach] -= this.OnCivReachChanged;
                }
                this.Source.PropertyChanged[PatchProperties.Owner] -= this.OnOwnerChanged;
            }

            public Patch Source { get; private set; }

            public Patch[] GetRange()
            {
                if (!this.isRangeValid)
                {
                    // A patch without an owner gets an empty range rather than null, so callers
                    // can always enumerate the result.
                    if (this.Source.Owner == null)
                    {
                        this.range = new Patch[0];
                    }
                    else
                    {
                        // Except also removes duplicates. For example, Reach {A, B, S} with
                        // CityCenter yielding B and Source S gives {A} by default and {A, S} when
                        // IncludeSelf is set.
                        this.range = this.includeSelf ? 
                        this.civ.Reach.Except(this.civ.CityCenter).ToArray() : 
                        this.civ.Reach.Except(this.civ.CityCenter).Except(new[] { this.Source }).ToArray();
                    }

                    this.isRangeValid = true;
                }

                return this.range;
            }

            public event EventHandler RangeChanged;
            protected virtual void OnRangeChanged()
            {
                // The cache is cleared before listeners run, so a listener that calls GetRange
                // inside the event gets a fresh range.
                this.isRangeValid = false;
                var handler = this.RangeChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
