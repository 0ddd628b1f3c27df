using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Collections;

namespace QuaviBex.UI.Rendering
{
    /// <summary>
    /// Represents all the textures, fonts, and styles used to draw a visual UI.
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Gets the textures which are associated with this theme.
        /// </summary>
        public NamedObjectCollection<ThemeTexture> Textures { get; internal set; }

        /// <summary>
        /// Gets a collection of fonts associated with this theme.
        /// </summary>
        public NamedObjectCollection<ThemeFont> Fonts { get; internal set; }

        /// <summary>
        /// Gets the collection of styles that make up this theme.
        /// </summary>
        public NamedObjectCollection<ThemeStyle> Styles { get; internal set; }

        /// <summary>
        /// Gets the relationship between what a font tag renders as in as UI container.
        /// </summary>
        public NamedObjectCollection<ThemeTextTag> Tags { get; internal set; }
    }
}
