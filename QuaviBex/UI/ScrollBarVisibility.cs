/*
 * Four scroll bar visibility settings: Disabled, Auto, Hidden and Visible.
 */
namespace QuaviBex.UI {
	public enum ScrollBarVisibility {
		Disabled,
		Auto,
		Hidden,
		Visible,
	}
}
