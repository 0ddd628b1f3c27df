// The UI theme as its XML holds it, and the writer for the program's ThemeReader.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace Game.Pipeline
{
    /// <summary>
    /// Root of a theme file; ThemeWriter writes its four lists in the order textures, fonts, tags,
    /// styles, each as an Int32 count followed by its entries.
    /// </summary>
    public class ThemeContent
    {
        /// <summary>Theme texture names and the textures (relative to the theme) they stand for.</summary>
        [ContentSerializer(Optional = true)] public List<ThemeTextureContent> Textures = new List<ThemeTextureContent>();
        [ContentSerializer(Optional = true)] public List<ThemeFontContent> Fonts = new List<ThemeFontContent>();
        [ContentSerializer(Optional = true)] public List<ThemeTagContent> Tags = new List<ThemeTagContent>();
        [ContentSerializer(Optional = true)] public List<ThemeStyleContent> Styles = new List<ThemeStyleContent>();
    }

    /// <summary>
    /// Both strings must be set, because writing a null string through the content writer throws.
    /// </summary>
    public class ThemeTextureContent
    {
        public string Name;
        public string Texture;
    }

    public class ThemeFontContent
    {
        public string Name;
        [ContentSerializer(Optional = true)] public bool IsDefault;
        /// <summary>
        /// A font without PathOrName or Size falls back to the named default face at size 16.
        /// </summary>
        [ContentSerializer(Optional = true)] public string PathOrName = "DejaVu Sans";
        [ContentSerializer(Optional = true)] public float Size = 16;
        /// <summary>
        /// Style is a raw byte passed through unchecked.
        /// </summary>
        [ContentSerializer(Optional = true)] public byte Style;
    }

    public class ThemeTagContent
    {
        public string Name;
        /// <summary>
        /// Color and Font are optional: each is written as a bool flag and then, only when set, the
        /// value, so the reader can tell an absent value from a default one.
        /// </summary>
        [ContentSerializer(Optional = true)] public Color? Color;
        [ContentSerializer(Optional = true)] public string Font;
    }

    public class ThemeStyleContent
    {
        public string Name;
        /// <summary>
        /// Inherits defaults to empty; a null set in code is also written as an empty string.
        /// </summary>
        [ContentSerializer(Optional = true)] public string Inherits = "";
        /// <summary>Attribute name and value pairs.</summary>
        [ContentSerializer(Optional = true)] public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        [ContentSerializer(Optional = true)] public List<ThemeStateContent> States = new List<ThemeStateContent>();
    }

    public class ThemeStateContent
    {
        public string Name;
        [ContentSerializer(Optional = true)] public bool IsInherited;
        /// <summary>
        /// Foreground follows the same flag-then-value pattern as tag colors, so an unset value
        /// stays distinct from black.
        /// </summary>
        [ContentSerializer(Optional = true)] public Color? Foreground;
        /// <summary>
        /// Opacity is a nullable float; a missing element leaves it unset rather than zero, and it
        /// too is written behind a bool flag.
        /// </summary>
        [ContentSerializer(Optional = true)] public float? Opacity;
        [ContentSerializer(Optional = true)] public List<ThemeImageContent> Images = new List<ThemeImageContent>();
    }

    public class ThemeImageContent
    {
        [ContentSerializer(Optional = true)] public string Name = "";
        /// <summary>
        /// Border and Margin are Vector4 values, written as four floats each.
        /// </summary>
        [ContentSerializer(Optional = true)] public Vector4 Border;
        [ContentSerializer(Optional = true)] public Color Color = Color.White;
        /// <summary>
        /// Alignments are plain Int32 values, written as given with no range check.
        /// </summary>
        [ContentSerializer(Optional = true)] public int HorizontalAlignment;
        [ContentSerializer(Optional = true)] public bool IsOverlay;
        [ContentSerializer(Optional = true)] public Vector4 Margin;
        /// <summary>
        /// Texture may be left out; it is then written as a false flag with no string.
        /// </summary>
        [ContentSerializer(Optional = true)] public string Texture;
        /// <summary>
        /// The default Source is 32 by 32 at the texture origin, written as four Int32 values.
        /// </summary>
        [ContentSerializer(Optional = true)] public Rectangle Source = new Rectangle(0, 0, 32, 32);
        [ContentSerializer(Optional = true)] public int VerticalAlignment;
    }

    [ContentTypeWriter]
    public class ThemeWriter : ContentTypeWriter<ThemeContent>
    {
        protected override void Write(ContentWriter output, ThemeContent value)
        {
            output.Write(value.Textures.Count);
            foreach (var texture in value.Textures)
            {
                output.Write(texture.Name);
                output.Write(texture.Texture);
            }
            output.Write(value.Fonts.Count);
            foreach (var font in value.Fonts)
            {
                output.Write(font.Name);
                output.Write(font.IsDefault);
                output.Write(font.PathOrName);
                output.Write(font.Size);
                output.Write(font.Style);
            }
            output.Write(value.Tags.Count);
            foreach (var tag in value.Tags)
            {
                output.Write(tag.Name);
                output.Write(tag.Color.HasValue);
                if (tag.Color.HasValue) output.Write(tag.Color.Value);
                output.Write(tag.Font != null);
                if (tag.Font != null) output.Write(tag.Font);
            }
            output.Write(value.Styles.Count);
            foreach (var style in value.Styles)
            {
                output.Write(style.Name);
                output.Write(style.Inherits ?? "");
                output.Write(style.Attributes.Count);
                // Attribute count, then each key and value as strings, in the dictionary's
                // enumeration order.
                foreach (var attribute in style.Attributes)
                {
                    output.Write(attribute.Key);
                    output.Write(attribute.Value);
                }
                output.Write(style.States.Count);
                foreach (var state in style.States)
                {
                    output.Write(state.Name);
                    output.Write(state.IsInherited);
                    output.Write(state.Foreground.HasValue);
                    if (state.Foreground.HasValue) output.Write(state.Foreground.Value);
                    output.Write(state.Opacity.HasValue);
                    if (state.Opacity.HasValue) output.Write(state.Opacity.Value);
                    output.Write(state.Images.Count);
                    foreach (var image in state.Images)
                    {
                        // Image fields go out in the order the reader takes them, not in
                        // declaration order: Border, Color, HorizontalAlignment, IsOverlay,
                        // Margin, Name, the Texture flag, Source and VerticalAlignment.
                        output.Write(image.Border);
                        output.Write(image.Color);
                        output.Write(image.HorizontalAlignment);
                        output.Write(image.IsOverlay);
                        output.Write(image.Margin);
                        // Name is written without a flag, so it must not be null; its default is
                        // empty.
                        output.Write(image.Name);
                        output.Write(image.Texture != null);
                        if (image.Texture != null) output.Write(image.Texture);
                        output.Write(image.Source.X); output.Write(image.Source.Y);
                        output.Write(image.Source.Width); output.Write(image.Source.Height);
                        output.Write(image.VerticalAlignment);
                    }
                }
            }
        }

        /// <summary>
        /// These names must match the runtime reader and theme type in the game assembly.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "QuaviBex.UI.Content.ThemeReader, Game"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "QuaviBex.UI.Rendering.Theme, Game"; }
    }
}
