using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex;

namespace Reus.View.Nature.Mines
{
    /// <summary>
    /// Content-loaded visuals for one mine type, keyed by Name.
    /// </summary>
    public class MineVisualDescription : INamedObject
    {
        public MineVisualDescription()
        {
            // Only MinerOrigin is optional; it defaults to no offset when absent from the content.
            this.MinerOrigin = Vector2.Zero;
        }

        /// <summary>
        /// The mine type name.
        /// </summary>
        [ContentSerializer]
        public string Name { get; private set; }

        /// <summary>
        /// Contains the sprites for each change in the mine's visual description.
        /// </summary>
        [ContentSerializer(FlattenContent = true, CollectionItemName = "SurfaceSprite")]
        public string[] SurfaceSprites{ get; private set; }

        /// <summary>
        /// Contains the sprites for each change in the mine's depletion ratio.
        /// </summary>
        [ContentSerializer(FlattenContent = true, CollectionItemName = "SurfaceSpriteUsed")]
        public string[] SurfaceSpritesUsed { get; private set; }

        /// <summary>
        /// Shadow for the mine before it is used; SurfaceShadowUsed is the one after use.
        /// </summary>
        [ContentSerializer]
        public string SurfaceShadow { get; private set; }

        [ContentSerializer]
        public string SurfaceShadowUsed { get; private set; }

        /// <summary>
        /// Contains the sprites for each change in the mine's visual description.
        /// </summary>
        [ContentSerializer(FlattenContent = true, CollectionItemName = "UndergroundSprite")]
        public string[] UndergroundSprites { get; private set; }

        /// <summary>
        /// Contains them sprites for each change in the mine's depletion ratio.
        /// </summary>
        [ContentSerializer(FlattenContent = true, CollectionItemName = "UndergroundSpriteUsed")]
        public string[] UndergroundSpritesUsed { get; private set; }

        /// <summary>
        /// Offset for the miner drawn at the mine.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 MinerOrigin { get; private set; }

        /// <summary>
        /// Gets the factory that creates the mine's icon.
        /// </summary>
        [ContentSerializer]
        public IconComponentFactory Icon { get; private set; }
    }
}
