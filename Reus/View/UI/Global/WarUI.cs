using Reus.Model.Wars;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global
{
	/// <summary>
	/// One war in the global UI: a row per participant, offender first.
	/// </summary>
	internal class WarUI : StackPanel
	{
		public WarUI(War war)
		{
			Style = "WarUI";

			foreach (var civ in war.Participants)
			{
				VisualChildren.Add(new WarParticipant(war, civ));
			}
		}
	}
}
