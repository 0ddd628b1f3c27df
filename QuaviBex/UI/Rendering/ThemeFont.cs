/*
 * Data for one theme font: source path or name, size, style and a default flag.
 */
using QuaviBex.Font;

namespace QuaviBex.UI.Rendering
{
	public class ThemeFont : INamedObject
	{
		public string Name { get; internal set; }
		public bool IsDefault { get; internal set; }
		public string PathOrName { get; internal set; }
		public float Size { get; internal set; }
		public FontStyle Style { get; internal set; }
	}
}
