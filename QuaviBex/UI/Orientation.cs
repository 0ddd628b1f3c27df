/*
 * Two layout directions a control can use: vertical or horizontal.
 */
namespace QuaviBex.UI {
	public enum Orientation {
		Vertical,
		Horizontal,
	}
}
