namespace QuaviBex.Graphics
{
    using System.Linq;
    using Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Represents a collection of textures, these textures are referenced by sprites.
    /// Such actual textures are the atlas.
    /// </summary>
    public class TextureAtlas : ISizableResource
    {
        /// <summary>
        /// The total memory usage of all textures in this atlas.
        /// </summary>
        private ulong memoryUsage;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextureAtlas"/> class.
        /// </summary>
        internal TextureAtlas()
        {
            // Both collections exist before the memory figure is taken, because the sum reads
            // Sprites.
            this.Sprites = new TextureAtlasSpriteCollection();
            this.Animations = new TextureAtlasAnimationCollection();

            // initialize the memory usage value
            this.memoryUsage = (ulong)this.Sprites
                               .Select(s => s.Texture)
                               .Distinct()
                               .Sum(t => (long)t.CalculateMemoryUsage());
        }

        /// <summary>
        /// Gets the sprite collection.
        /// </summary>
        public TextureAtlasSpriteCollection Sprites { get; private set; }

        /// <summary>
        /// Gets the animation collection.
        /// </summary>
        public TextureAtlasAnimationCollection Animations { get; private set; }

        /// <summary>
        /// Gets the memory usage in bytes of this object.
        /// </summary>
        /// <returns>The number of bytes.</returns>
        public ulong GetMemoryUsage()
        {
            // Computes the figure from the current sprites. Distinct counts a texture
            // shared by several sprites only once, and the sum runs in long before the ulong cast.
            this.memoryUsage = (ulong)this.Sprites
                               .Select(s => s.Texture)
                               .Distinct()
                               .Sum(t => (long)t.CalculateMemoryUsage());
            return this.memoryUsage;
        }
    }
}
