/*
 * A focusable, styled content control that raises DoubleClicked on a left double-click and
 * Selected on a single left click, and raises neither while it is not actually enabled.
 */
using System;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
	class SaveGameButton : ContentControl
	{
		public SaveGameButton()
		{
			Style = "SaveGameButton";
			Focusable = true;
		}

		public bool IsSelected
		{
			get;
			set;
		}

		public override string VisualState
		{
			get
			{
				if (!IsSelected)
					return "Selected";
				else
					return "Default";
			}
		}

		public event EventHandler DoubleClicked;
		public event EventHandler Selected;

		protected override bool OnMousePressed(QuaviBex.Input.MouseButtons button, bool isDoubleClick)
		{
			if ((button & MouseButtons.Left) != 0)
			{
				if (ActualIsEnabled)
				{
					// Copying the chosen handler into a local before the null check means the
					// delegate invoked is the one that was tested.
					EventHandler evt = isDoubleClick? DoubleClicked : Selected;
					if (evt != null)
						evt(this, EventArgs.Empty);
				}
			}

			// True is returned for every press, including other buttons and presses while
			// disabled.
			return true;
		}
	}
}
