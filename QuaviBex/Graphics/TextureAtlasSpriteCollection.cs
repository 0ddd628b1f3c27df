using QuaviBex.Collections;

namespace QuaviBex.Graphics
{
    /// <summary>
    /// The sprites of a texture atlas, looked up by name.
    /// </summary>
    public class TextureAtlasSpriteCollection : NamedObjectCollection<TextureAtlasSprite>
    {
    }
}
