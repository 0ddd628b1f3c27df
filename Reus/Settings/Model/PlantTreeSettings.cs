/*
 * Holds levels read from content; each level has a Gentle value, constant and linear point
 * amounts, and a flattened list of unlock names.
 */
using Microsoft.Xna.Framework.Content;
using Reus.IO;

namespace Reus.Settings.Model
{
    public class PlantTreeSettings
    {
        /// <summary>
        /// The levels keep their content order; nothing here sorts them by Gentle.
        /// </summary>
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Level")]
        public GentleLevel[] Levels { get; set; }
        public class GentleLevel
        {
            public float Gentle { get; set; }
            public int ConstantPoints { get; set; }
            public float LinearPoints { get; set; }
            [ContentSerializer(FlattenContent = true, CollectionItemName = "Unlock")]
            public string[] Unlocks { get; set; }
        }
    }
}
