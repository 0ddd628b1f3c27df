/*
 * Reads a TextureName: a name string, then a flag that, when true, precedes a pack string;
 * otherwise pack is null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Content
{
	public class TextureNameTypeReader : ContentTypeReader<TextureName>
	{
		protected override TextureName Read(ContentReader input, TextureName existingInstance)
		{
			var name = input.ReadString();
			var pack = input.ReadBoolean() ? input.ReadString() : null;

			return new TextureName(name, pack, input.ContentManager);
		}
	}
}
