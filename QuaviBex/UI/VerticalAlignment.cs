/*
 * Vertical placement choices: top, center, bottom, or stretched across the height.
 */
namespace QuaviBex.UI {
	public enum VerticalAlignment {
		Top,
		Center,
		Bottom,
		Stretch,
	}
}
