/*
 * Base for aspects tied to a patch. A handle created for each aspect instance applies the
 * subclass's patch boost once. It also applies the civilization boost to whichever civilization
 * owns the patch, and follows the patch's Owner change event until the handle is destroyed.
 * Subclasses change behaviour by overriding the four empty add and remove hooks, which receive the
 * patch or civilization together with the planet.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects.Requirements;
using System.Collections.Generic;
using System.ComponentModel;
using QuaviBex;
using Reus.Model.Civilizations;

namespace Reus.Model.Aspects
{
    /// <summary>
    /// Base class for aspects that reside on patches.
    /// </summary>
    public abstract class PatchAspect : IAspectHandleProvider, INamedObject
    {
        #region IAspectHandleProvider Members

        /// <summary>
        /// Uses the patch of the aspect's asset rather than any patch given by the caller. The
        /// handle applies its boosts as soon as it is constructed.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            return new Handle(this, aspect.Asset.Patch, planet);
        }

        #endregion

        #region INamedObject Members

        public string Name { get; set; }

        public AspectRarity Rarity { get; set; }

        /// <summary>
        /// The setter is private, so the attribute is what lets the content pipeline fill this
        /// property. When omitted from content it stays null.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public IAspectRequirement[] Requirements { get; private set; }

        #endregion

        protected internal class Handle : IAspectHandle
        {
            #region IAspectHandle Members

            public KeyValuePair<NatureProperties, float>[] GetActiveBonusses()
            {
                return new KeyValuePair<NatureProperties, float>[0];
            }

            #endregion

            /// <summary>
            /// The patch boost goes first, then the current owner's boost if the patch has an
            /// owner. The owner-changed handler is attached last, so later transfers move the
            /// civilization boost.
            /// </summary>
            public Handle(PatchAspect aspect, Patch patch, Planet planet)
            {
                this.aspect = aspect;
                this.planet = planet;
                this.patch = patch;

                aspect.AddBoost(patch, planet);
                
                civ = patch.Owner;

                if (civ != null)
                {
                    aspect.AddBoost(patch.Owner, planet);
                }

                patch.PropertyChanged[PatchProperties.Owner] += OnCivilizationChanged;
            }

            /// <summary>
            /// The previous owner loses its boost only when the owner really differs. The owner now
            /// held, if any, then gets AddBoost. For example, ownership moving from a civilization
            /// to none removes that civilization's boost and adds nothing.
            /// </summary>
            private void OnCivilizationChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                Civilization newCiv = ((Patch)sender).Owner;

                if (newCiv != civ && civ != null)
                {
                    aspect.RemoveBoost(civ, planet);
                }

                civ = newCiv;

                if (civ != null)
                {
                    aspect.AddBoost(civ, planet);
                }
            }

            /// <summary>
            /// Unsubscribes first so no ownership change can add a boost during or after teardown.
            /// It then undoes the patch boost and the current owner's boost.
            /// </summary>
            public void Destroy()
            {
                patch.PropertyChanged[PatchProperties.Owner] -= OnCivilizationChanged;

                aspect.RemoveBoost(patch, planet);

                if (civ != null)
                {
                    aspect.RemoveBoost(civ, planet);
                }
            }

            private readonly PatchAspect aspect;

            private readonly Planet planet;

            private readonly Patch patch;

            private Civilization civ;
        }

        /// <summary>
        /// The default hooks do nothing, so a subclass overrides only the ones it needs.
        /// </summary>
        protected virtual void AddBoost(Patch patch, Planet planet)
        {
        }

        protected virtual void RemoveBoost(Patch patch, Planet planet)
        {
        }

        protected virtual void AddBoost(Civilization civ, Planet planet)
        {
        }

        protected virtual void RemoveBoost(Civilization civ, Planet planet)
        {
        }
    }
}
