using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Animation;

namespace Reus.Settings.View
{
    /// <summary>
    /// One villager animation of Settings/View/GuyAnimations: how its clips loop and end, with
    /// per-component exceptions and numbered variants.
    /// </summary>
    public class GuyAnimationDescription
    {
        public string Name { get; set; }

        /// <summary>
        /// The atlas prefix when the sprites of another animation are reused; null uses Name.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string OtherName { get; set; }

        public LoopBehavior LoopBehavior { get; set; }

        public EndBehavior EndBehavior { get; set; }

        [ContentSerializer(Optional = true, CollectionItemName = "SpecialCase")]
        public List<SpecialCase> SpecialCases { get; set; } = new List<SpecialCase>();

        [ContentSerializer(Optional = true, CollectionItemName = "Variation")]
        public List<ComponentVariation> Variations { get; set; } = new List<ComponentVariation>();

        /// <summary>
        /// The exception for a component, or null when it plays like the whole animation.
        /// </summary>
        public SpecialCase GetSpecialCase(GuyAnimationComponent component)
        {
            return SpecialCases.FirstOrDefault(s => s.Component == component);
        }

        /// <summary>
        /// The variants of a component, or null when it has a single clip.
        /// </summary>
        public ComponentVariation GetVariation(GuyAnimationComponent component)
        {
            return Variations.FirstOrDefault(v => v.Component == component);
        }
    }
}
