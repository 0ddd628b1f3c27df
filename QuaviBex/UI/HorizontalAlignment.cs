/*
 * Horizontal placement choices: left, center, right, or stretched across the width.
 */
namespace QuaviBex.UI {
	public enum HorizontalAlignment {
		Left,
		Center,
		Right,
		Stretch,
	}
}
