/*
 * Named theme style with an optional parent in Inherits, plus its attributes and per-state
 * settings.
 */
using QuaviBex.Collections;
using Microsoft.Xna.Framework;

namespace QuaviBex.UI.Rendering
{
	public class ThemeStyle : INamedObject
	{
		public string Name { get; internal set; }
		public ThemeStyle Inherits { get; internal set; }

		public NamedObjectCollection<ThemeAttribute> Attributes { get; private set; }
		public NamedObjectCollection<ThemeState> States { get; private set; }

		public ThemeStyle()
		{
			// Both collections are created here and start empty.
			Attributes = new NamedObjectCollection<ThemeAttribute>();
			States = new NamedObjectCollection<ThemeState>();
		}
	}
}
