using System.ComponentModel;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex
{
    /// <summary>
    /// Simple class for storing texture names in files. 
    /// Keeps a reference to the content manager to load the resource from.
    /// </summary>
    public class TextureName : INamedObject
    {
        /// <summary>
        /// Name of the texture.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Name of the texture atlas this texture belongs to, or null of it does not belong
        /// to a texture atlas.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string Atlas { get; set; }

        /// <summary>
        /// Content manager responsible for loading the texture.
        /// </summary>
        public ContentManager ContentManager { get; private set; }

        /// <summary>
        /// Whether this texture belongs to a texture atlas.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore]
        public bool IsInTextureAtlas { get { return !string.IsNullOrEmpty(Atlas); } }

        /// <summary>
        /// Lets a plain string stand in for a name without an atlas or content manager.
        /// </summary>
        public static implicit operator TextureName(string str)
        {
            return new TextureName(str);
        }

        /// <summary>
        /// Throws on a null TextureName.
        /// </summary>
        public static implicit operator string(TextureName name)
        {
            return name.Name;
        }

        /// <summary>
        /// Create a new texture name structure.
        /// </summary>
        /// <param name="name">The texture's name.</param>
        /// <param name="atlasName">The optional atlas name for this texture.</param>
        /// <param name="contentManager">The content manager responsible for this texture.</param>
        public TextureName(string name, string atlasName = null, ContentManager contentManager = null)
        {
            Name = name;
            Atlas = atlasName;
            ContentManager = contentManager;
        }

        /// <summary>
        /// Create empty texture name.
        /// </summary>
        public TextureName()
        {
            // An empty name instead of null keeps GetHashCode and the string conversion from
            // failing.
            Name = "";
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Hashes the name only, so entries with the same name share a hash whatever their atlas
        /// is.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
