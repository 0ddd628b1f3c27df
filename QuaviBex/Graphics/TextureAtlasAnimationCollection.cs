using QuaviBex.Collections;

namespace QuaviBex.Graphics
{
    /// <summary>
    /// The animations of a texture atlas, looked up by name.
    /// </summary>
    public class TextureAtlasAnimationCollection : NamedObjectCollection<TextureAtlasAnimation>
    {
    }
}
