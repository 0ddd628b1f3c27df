/*
 * Text tag carrying an optional color and font name; Merge folds several tags into one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace QuaviBex.UI.Rendering
{
	public class ThemeTextTag : INamedObject
	{
		public string Name { get; internal set; }
		public Color? Color { get; set; }
		public string Font { get; set; }

		public static ThemeTextTag Merge(IEnumerable<ThemeTextTag> themeTextTags)
		{
			var mergedTag = new ThemeTextTag();
			// Later tags win wherever they set a value; empty input yields a tag with nothing set
			// and no Name.
			foreach (ThemeTextTag themeTextTag in themeTextTags)
			{
				if (themeTextTag.Color != null) mergedTag.Color = themeTextTag.Color;
				if (themeTextTag.Font != null) mergedTag.Font = themeTextTag.Font;
			}
			return mergedTag;
		}
	}
}
