namespace Reus.Settings.View
{
	/// <summary>
	/// Settings/View/NotificationPanel. The panel hands its swappable handle to each card, so an
	/// edited asset reaches the cards already shown.
	/// </summary>
	public class NotificationPanelSettings
	{
	}
}
