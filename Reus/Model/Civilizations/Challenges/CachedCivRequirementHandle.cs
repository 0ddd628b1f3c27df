/*
 * The constructor computes the selection and subscribes to the planet's civilization collection.
 * Each collection change recomputes the selection and, only if it differs, calls
 * OnCivilizationsChanged, which by default reruns CheckSelection. Dispose drops the subscription.
 */
using System.Collections.Specialized;
using System.Linq;

namespace Reus.Model.Civilizations.Challenges
{
    /// <summary>
    /// An OtherCivRequirementHandle that keeps its result and its selection of other settlements,
    /// renewing the selection when settlements come or go; subclasses call Recalculate when a
    /// value they watch changes.
    /// </summary>
    public abstract class CachedCivRequirementHandle : OtherCivRequirementHandle
    {
        private readonly OtherCivRequirement requirement;
        private Civilization[] otherCivilizations;
        private bool isActive;

        protected CachedCivRequirementHandle(OtherCivRequirement requirement, CivChallenge challenge) : base(requirement, challenge)
        {
            this.requirement = requirement;
            otherCivilizations = requirement.CalculateOtherCivs(OwningCivilization);
            OwningCivilization.Planet.Civilizations.CollectionChanged += OnCivilizationCollectionChanged;
        }

        public override Civilization[] OtherCivilizations { get { return otherCivilizations; } }

        /// <summary>
        /// False until Recalculate first runs; the constructors do not compute it.
        /// </summary>
        public override bool IsActive { get { return isActive; } }

        protected void Recalculate()
        {
            isActive = CheckSelection();
        }

        /// <summary>
        /// oldCivs lets an override compare against the previous selection.
        /// </summary>
        protected virtual void OnCivilizationsChanged(Civilization[] oldCivs)
        {
            Recalculate();
        }

        private void OnCivilizationCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var oldCivs = otherCivilizations;
            otherCivilizations = requirement.CalculateOtherCivs(OwningCivilization);
            // SequenceEqual compares order too, so the same settlements in a different order count
            // as a change.
            if (!oldCivs.SequenceEqual(otherCivilizations))
                OnCivilizationsChanged(oldCivs);
        }

        public override void Dispose()
        {
            OwningCivilization.Planet.Civilizations.CollectionChanged -= OnCivilizationCollectionChanged;
        }
    }
}
