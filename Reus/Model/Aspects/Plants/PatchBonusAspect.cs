using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Aspects.Plants
{
    /// <summary>
    /// Provides a <see cref="IAspectHandle"/> for gaining <see cref="Patch"/>s properties as long the aspect is active.
    /// </summary>
    class PatchBonusAspect : PatchAspect, IPlantAspectHandleProvider
    {
        /// <summary>
        /// Represent a bonus as a combination of <see cref="PatchProperties"/> and <see cref="IValueChainModifier"/>.
        /// </summary>
        public struct Bonus
        {
            /// <summary>
            /// The property to boost.
            /// </summary>
            public PatchProperties Property;

            /// <summary>
            /// The modifier to boost the property with.
            /// </summary>
            public IValueChainModifier Modifier;
        }

        private Bonus[] bonusses;

        /// <summary>
        /// Gets the bonusses provided by the aspect. This is an array of <see cref="Bonus"/>.
        /// </summary>
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Bonus")]
        public Bonus[] Bonusses
        {
            get { return bonusses; }
            private set { bonusses = value; }
        }

        /// <summary>
        /// Adds the boost by enumerating <see cref="bonusses"/> and adding the value chain modifiers to the value chains in the patch.
        /// </summary>
        protected override void AddBoost(Patch patch, Planet planet)
        {
            // The same modifier instances are shared by every patch that uses this aspect. A null
            // Bonusses array throws here.
            foreach (var bonus in bonusses)
            {
                var valueChain = patch.GetValueChain(bonus.Property);
                valueChain.Add(bonus.Modifier);
            }
        }

        /// <summary>
        /// Removes the boost by enumerating <see cref="bonusses"/> and removing the value chain modifiers from the value chains in the patch.
        /// </summary>
        protected override void RemoveBoost(Patch patch, Planet planet)
        {
            // Removal matches the added instances by reference, so Bonusses must not be replaced
            // while the aspect is active.
            foreach (var bonus in bonusses)
            {
                var valueChain = patch.GetValueChain(bonus.Property);
                valueChain.Remove(bonus.Modifier);
            }
        }
    }
}
