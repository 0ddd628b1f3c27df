/*
 * A styled control whose visual state is the name of the given civilization's DangerState. The
 * name is read on each access, so the style follows changes to the civilization.
 */
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations;
using QuaviBex.UI.Controls;
using QuaviBex.Graphics;
using QuaviBex.UI;

namespace Reus.View.UI.Detail.Civilizations
{
	internal class ToleranceControl : UIControl
	{
		#region Fields
		private readonly Reus.Model.Civilizations.Civilization civ;
		#endregion

		public override string VisualState => this.civ.DangerState.ToString();

		#region Constructor
		public ToleranceControl(Reus.Model.Civilizations.Civilization civ)
			: base()
		{
			this.civ = civ;
		}
		#endregion
	}
}
