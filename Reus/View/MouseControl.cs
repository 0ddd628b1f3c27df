/*
 * A UI control that follows the mouse, setting its own X and Y to the local pointer position on
 * each move.
 */
using QuaviBex.UI.Controls;
using Microsoft.Xna.Framework;

namespace Reus.View
{
	internal class MouseControl : UIControl
	{
		public MouseControl()
		{
			this.Style = "MouseControl";
		}

		protected override void OnMouseMoved(Vector2 screenLocation, Vector2 localLocation)
		{
 			base.OnMouseMoved(screenLocation, localLocation);

			this.X = localLocation.X;
			this.Y = localLocation.Y;
		}
	}
}
