/*
 * Builds a centred vertical list of tutorial buttons followed by a Back button. Choices are
 * reported through TutorialClicked, which carries the zero-based index, and ReturnClicked. Buttons
 * whose index is greater than firstUnlocked are disabled, and Escape acts like Back.
 */
using System;
using QuaviBex.UI.Controls;
using QuaviBex.Game;
using Microsoft.Xna.Framework.Input;
using QuaviBex.UI;

namespace Reus.MainMenu
{
	class TutorialsMenu : StackPanel
	{
		readonly int count;
		readonly int firstUnlocked;
		Button returnButton;

		public event EventHandler<EventArgs> ReturnClicked;
		public event EventHandler<TutorialClickedEventArgs> TutorialClicked;

		/// <summary>
		/// With the default of int.MaxValue, firstUnlocked enables every button; for example, count
		/// 3 with firstUnlocked 1 enables indices 0 and 1 only.
		/// </summary>
		public TutorialsMenu(int count, int firstUnlocked = int.MaxValue)
		{
			this.count = count;
			this.firstUnlocked = firstUnlocked;
			this.Style = "ButtonStack";
			this.HorizontalAlignment = HorizontalAlignment.Center;
			this.VerticalAlignment = VerticalAlignment.Center;
			this.Properties.Get(UIControl.OpacityPropertyMeta).Changed += (s, e) =>
			{
				this.IsVisible = e.CoercedValue > 0;
			};
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			for (int i = 0; i < count; i++)
			{
				var lvlButton = new Button();

				// Only indices 0, 1 and 2 receive a caption.
				if (i == 0)
					lvlButton.Content = new TextBlock(string.Format("Introduction", i + 1));
				if (i == 1)
					lvlButton.Content = new TextBlock(string.Format("Sources and Projects", i + 1));
				if (i == 2)
					lvlButton.Content = new TextBlock(string.Format("Transmuting and Greed", i + 1));

				lvlButton.IsEnabled = i <= firstUnlocked;
				// The index is copied on each pass so each click handler reports its own index
				// rather than the loop variable's final value.
				var tutorialIndex = i;
				lvlButton.Click += (s, e) =>this.OnTutorialClicked(tutorialIndex);

				this.VisualChildren.Add(lvlButton);
			}

			this.returnButton = new Button();
			this.returnButton.Content = new TextBlock("Back");
			this.returnButton.Click += (s, e) =>this.OnReturnClicked();

			this.VisualChildren.Add(returnButton);
		}
		
		protected virtual void OnTutorialClicked(int tutorialIndex)
		{
			if (this.TutorialClicked != null)
				this.TutorialClicked(this, new TutorialClickedEventArgs(tutorialIndex));
		}

		protected virtual void OnReturnClicked()
		{
			if (this.ReturnClicked != null)
				this.ReturnClicked(this, EventArgs.Empty);
		}

		protected override bool OnKeyPressed(Keys key, bool repetition)
		{
			// Escape raises ReturnClicked when this menu is active, visible and enabled, ignoring
			// repeats; the key is still passed on to the base handler.
			if (key == Keys.Escape && this.IsVirtualActive() && this.ActualIsVisible && this.ActualIsEnabled && !repetition)
				this.OnReturnClicked();

			return base.OnKeyPressed(key, repetition);
		}

		/// <summary>
		/// Carries the zero-based position of the clicked tutorial button.
		/// </summary>
		public class TutorialClickedEventArgs : EventArgs
		{
			public TutorialClickedEventArgs(int tutorialIndex)
			{
				this.TutorialIndex = tutorialIndex;
			}

			public int TutorialIndex { get; private set; }
		}
	}
}
