/*
 * Lists the two click modes a control can use, Press and Release.
 */
namespace QuaviBex.UI.Controls {
	public enum ClickMode {
		Press,
		Release,
	}
}
