/*
 * Holds the villager animation descriptions and enumerates them in list order. The enumerator is
 * the list's own, so Descriptions must be set before enumerating.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Reus.Settings.View
{
    /// <summary>
    /// The villager animations, Settings/View/GuyAnimations, in load order.
    /// </summary>
    public class GuyAnimationDescriptionDatabase : IEnumerable<GuyAnimationDescription>
    {
        [ContentSerializer(CollectionItemName = "Description")]
        public List<GuyAnimationDescription> Descriptions { get; set; }

        public IEnumerator<GuyAnimationDescription> GetEnumerator()
        {
            return Descriptions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
