/*
 * Text alignment choices: left, right or center, as used by RichTextBlock.
 */
namespace QuaviBex.UI {
	public enum TextAlignment {
		Left,
		Right,
		Center,
	}
}
