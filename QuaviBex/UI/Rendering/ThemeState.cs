/*
 * Per-state overrides for a theme style; a null Foreground or Opacity means the state leaves that
 * value unset.
 */
using QuaviBex.Collections;
using Microsoft.Xna.Framework;

namespace QuaviBex.UI.Rendering
{
	public class ThemeState : INamedObject
	{
		public string Name { get; internal set; }
		public bool IsInherited { get; internal set; }

		public Color? Foreground { get; internal set; }
		public float? Opacity { get; internal set; }

		public NamedObjectCollection<ThemeImage> Images { get; internal set; }

		public ThemeState()
		{
			// Images starts empty rather than null.
			Images = new NamedObjectCollection<ThemeImage>();
		}
	}
}
