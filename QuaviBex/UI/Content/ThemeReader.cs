/*
 * Rebuilds a Theme from a compiled content stream that holds four sections in a fixed order:
 * textures, fonts, text tags, then styles. Each section starts with a 32-bit count followed by
 * that many records, so fields must be read in exactly the order they were written. Styles nest
 * attributes and states, and each state nests images. Image texture names are resolved against the
 * texture section, which is why that section is read first. Style parent names are kept in a list
 * and resolved in a second pass once every style exists.
 */
using QuaviBex.UI.Rendering;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace QuaviBex.UI.Content
{
     public class ThemeReader : ContentTypeReader<Theme> 
    {
        protected override Theme Read(ContentReader input, Theme existingInstance)
         {
         // If an existing Theme is passed in, that same object is refilled and returned. Every
         // collection is reassigned below, so its previous contents do not carry over.
         if (existingInstance == null) 
             {
                existingInstance = new Theme();
             } 
         else 
            {
             existingInstance.Fonts.Clear();
             }

        // Textures are loaded first because images inside the style states look up their texture
        // in this collection by name.
        existingInstance.Textures = new Collections.NamedObjectCollection<ThemeTexture>();
         var textureCount = input.ReadInt32();
         for (var i = 0; i < textureCount; i++) {
            var texture = new ThemeTexture();
            texture.Name = input.ReadString();
            // The texture is stored as a separate asset and is loaded through the content manager
            // rather than read inline.
            texture.Texture = input.ReadExternalReference<Microsoft.Xna.Framework.Graphics.Texture2D>();
            existingInstance.Textures.Add(texture);
            }

        
        existingInstance.Fonts = new QuaviBex.Collections.NamedObjectCollection<ThemeFont>();
         var fontCount = input.ReadInt32();
         for (var i = 0; i < fontCount; i++)
          {
                 var font = new ThemeFont();
                 font.Name = input.ReadString(); 
                 font.IsDefault = input.ReadBoolean(); 
                 font.PathOrName = input.ReadString(); 
                 font.Size = input.ReadSingle(); 
                 // The font style is stored as one byte and cast straight to the enum.
                 font.Style = (QuaviBex.Font.FontStyle) input.ReadByte();
             existingInstance.Fonts.Add(font);
             }

        
        existingInstance.Tags = new QuaviBex.Collections.NamedObjectCollection<ThemeTextTag>();
         var tagCount = input.ReadInt32();
         for (var i = 0; i < tagCount; i++) 
          {
                 var tag = new ThemeTextTag();
                 tag.Name = input.ReadString(); 
                 // A presence flag comes before the color. When the flag is false, Color stays
                 // null, so the tag sets no color of its own.
                 tag.Color = (input.ReadBoolean()) ? (Microsoft.Xna.Framework.Color?) input.ReadColor() : null; 
                 if (input.ReadBoolean()) 
                    { 
                     tag.Font = input.ReadString(); 
                    }
                 existingInstance.Tags.Add(tag);
             }

        
        existingInstance.Styles = new QuaviBex.Collections.NamedObjectCollection<ThemeStyle>();
         var styleCount = input.ReadInt32();
        // Parent names are collected here rather than resolved at once, because a style may name a
        // parent that appears later in the stream.
        var styleInheritance = new List<KeyValuePair<ThemeStyle, string>>();
         for (var i = 0; i < styleCount; i++) 
          {
             var style = new ThemeStyle();
                 style.Name = input.ReadString(); 
             // The parent name is read immediately after the style name, and an empty string means
             // the style has no parent.
             styleInheritance.Add(new KeyValuePair<ThemeStyle, string>(style, input.ReadString())); 
                 var attributeCount = input.ReadInt32();
                 for (var j = 0; j < attributeCount; j++) 
                    {
                     var attribute = new ThemeAttribute();
                     attribute.Name = input.ReadString(); 
                     attribute.Value = input.ReadString(); 
                     style.Attributes.Add(attribute);
                     }
                 var stateCount = input.ReadInt32();
                 for (var j = 0; j < stateCount; j++) 
                    {
                     var state = new ThemeState();
                     state.Name = input.ReadString(); 
                     state.IsInherited = input.ReadBoolean(); 
                     // Foreground and Opacity each have a presence flag. A false flag skips the
                     // value and leaves the field at its default.
                     if (input.ReadBoolean())
                        {
                         state.Foreground = input.ReadColor();
                        }
                     if (input.ReadBoolean())
                        {
                         state.Opacity = input.ReadSingle();
                        }
                     var imageCount = input.ReadInt32();
                     for (var k = 0; k < imageCount; k++) 
                        {
                         var image = new ThemeImage();
                         image.Border = input.ReadVector4(); 
                         image.Color = input.ReadColor(); 
                         // Alignments are stored as Int32 and cast to their enums.
                         image.HorizontalAlignment = (HorizontalAlignment) input.ReadInt32(); 
                         image.IsOverlay = input.ReadBoolean(); 
                         image.Margin = input.ReadVector4(); 
                         image.Name = input.ReadString(); 
                         var textureName = (input.ReadBoolean()) ? input.ReadString() : null;
                         ThemeTexture themeTexture;
                         // An absent or unknown texture name falls back to the first texture read.
                         // For example, if the name is "panel" and no texture was saved under it,
                         // Textures[0] is used.
                         if (textureName != null && existingInstance.Textures.TryGet(textureName, out themeTexture)) 
                         {
                             image.Texture = themeTexture.Texture;
                         } 
                         else 
                         {
                             image.Texture = existingInstance.Textures[0].Texture;
                         }
                         // The four integers are read in X, Y, Width, Height order to match the
                         // Rectangle constructor.
                         image.SourceRectangle = new Microsoft.Xna.Framework.Rectangle(input.ReadInt32(),
                                                                                         input.ReadInt32(),
                                                                                         input.ReadInt32(),
                                                                                         input.ReadInt32()); 
                         image.VerticalAlignment = (VerticalAlignment) input.ReadInt32();
                         state.Images.Add(image);
                         }
                     style.States.Add(state);
                     }
                 existingInstance.Styles.Add(style);
             }

        
        // Second pass: each style that has a non-empty parent name is linked to the style of that
        // name, looked up by name among all the styles that were read.
        foreach (KeyValuePair<ThemeStyle, string> kvp in styleInheritance) 
             {
                 var id = kvp.Value;
             if (!string.IsNullOrEmpty(id)) 
              {
                     kvp.Key.Inherits = existingInstance.Styles[id];
                 }
             }

        return existingInstance;
        }



    }
}
