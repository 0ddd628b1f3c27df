/*
 * Builds the start menu panel: a left column of action buttons, plus an extra stack holding a wiki
 * button and a store-page button; in some date ranges the store button goes into a separate news
 * panel instead. Most button clicks reach the owner through events whose add/remove accessors
 * attach straight to the buttons, so subscribing only works after OnLoad has created them. Quit is
 * handled here. It disables and dims the stacks, adds a confirm dialog to the parent, and on
 * cancel fades everything back; only confirmation raises QuitClicked. Escape opens the same
 * dialog, gated by a flag that Shown clears and each update sets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.MainMenu;
using Reus.Settings.Controller;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.UI.Controls;
using System;
using Reus.Localization;
using Steamworks;

namespace Reus.MainMenu
{
	class StartMenu : Panel
	{
		Button newGameBtn;
		Button loadGameBtn;
		Button unlocksBtn;
		Button optionsBtn;
		Button wikiBtn;
		Button moreGamesBtn;

		Button quitGameBtn;

		StackPanel buttonPanel;
		StackPanel newsPanel;

		StackPanel leftPanel;

		ConfirmDialog quitPanel;

		StackPanel buttonPanelExtra;

		/// <summary>
		/// Cleared by Shown and set by OnUpdate, so Escape has no effect until the menu has had at
		/// least one update after being shown.
		/// </summary>
		bool canEscape = false;

		/// <summary>
		/// These accessors read button fields that stay null until OnLoad runs, so subscribing
		/// earlier throws a NullReferenceException.
		/// </summary>
		public event EventHandler<EventArgs> NewClicked { add { this.newGameBtn.Click += value; } remove { this.newGameBtn.Click -= value; } }
		public event EventHandler<EventArgs> LoadGameClicked { add { this.loadGameBtn.Click += value; } remove { this.loadGameBtn.Click -= value; } }
		public event EventHandler<EventArgs> OptionsClicked { add { this.optionsBtn.Click += value; } remove { this.optionsBtn.Click -= value; } }
		public event EventHandler<EventArgs> UnlocksClicked { add { this.unlocksBtn.Click += value; } remove { this.unlocksBtn.Click -= value; } }
		public event EventHandler<EventArgs> WikiClicked { add { this.wikiBtn.Click += value; } remove { this.wikiBtn.Click -= value; } }

		/// <summary>
		/// Raised only when the quit confirmation dialog is confirmed, not when the quit button
		/// itself is clicked.
		/// </summary>
		public event EventHandler<EventArgs> QuitClicked;

		public StartMenu()
		{
			this.Style = "StartMenu";
			this.RenderTransformOrigin = new Vector2(0.5f, 0.5f);
			// Visibility follows opacity: any positive value shows the panel and zero hides it, so
			// fading opacity to 0 also takes it out of view.
			this.Properties.Get(UIControl.OpacityPropertyMeta).Changed += (s, e) =>
			{
				this.IsVisible = e.CoercedValue > 0;
			};
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			this.leftPanel = new StackPanel();

			this.buttonPanel = new StackPanel();
			this.buttonPanel.Style = "ButtonStack";

			this.newGameBtn = new Button();
			this.newGameBtn.Content = new TextBlock(L.Get(LK.StartNewGame));
			this.buttonPanel.VisualChildren.Add(this.newGameBtn);

			this.loadGameBtn = new Button();
			this.loadGameBtn.Content = new TextBlock(L.Get(LK.StartLoadGame));
			this.buttonPanel.VisualChildren.Add(this.loadGameBtn);

			this.unlocksBtn = new Button();
			this.unlocksBtn.Margin = new Vector4(4, 14, 4, 4);
			this.unlocksBtn.Content = new TextBlock(L.Get(LK.StartUnlocks));
			this.buttonPanel.VisualChildren.Add(this.unlocksBtn);

			this.optionsBtn = new Button();
			this.optionsBtn.Content = new TextBlock(L.Get(LK.StartOptions));
			this.buttonPanel.VisualChildren.Add(this.optionsBtn);
			
			this.quitGameBtn = new Button();
			this.quitGameBtn.Margin = new Vector4(4, 14, 4, 4);
			this.quitGameBtn.Content = new TextBlock(L.Get(LK.StartQuit));
			// Quit has no forwarding event; its click first opens a confirmation dialog.
			this.quitGameBtn.Click += this.OnQuitClicked;

			this.buttonPanel.VisualChildren.Add(this.quitGameBtn);


			this.leftPanel.VisualChildren.Add(this.buttonPanel);
			this.VisualChildren.Add(this.leftPanel);

			

			this.buttonPanelExtra = new StackPanel();
			this.buttonPanelExtra.Style = "ButtonStack";
			this.buttonPanelExtra.Margin = new Vector4(0, 10, 0, 0);

			this.wikiBtn = new Button();
			this.wikiBtn.Margin = new Vector4(4, 4, 4, 4);
			this.wikiBtn.ContentStyle = "RichButtonText";
			this.wikiBtn.Content = new RichTextBlock(string.Format("{0}\\n[Small:{1}]", Reus.Localization.L.Get(Reus.Localization.LK.WikiTitle), Reus.Localization.L.Get(Reus.Localization.LK.WikiSubtitle)));
			this.buttonPanelExtra.VisualChildren.Add(this.wikiBtn);

			this.leftPanel.VisualChildren.Add(this.buttonPanelExtra);

			// Both strings stay null outside the two date windows below, which selects the layout
			// without a news panel.
			string newsText = null;
			string newsLinkText = null;
			// The local clock is compared against fixed cut-off dates: one message before the
			// first, another between the first and the second, and none afterwards.
			if (DateTime.Now < new DateTime(2015, 9, 2))
			{
				newsText = "[Large:Renowned Explorers expected September 2!]\\n\\nFernhollow Studio is about to release strategy adventure game; Renowned Explorers!";
				newsLinkText = "Read More";
			}
			else if (DateTime.Now >= new DateTime(2015, 9, 2) && DateTime.Now < new DateTime(2015, 10, 2))
			{
				newsText = "[Large:Renowned Explorers available now!]\\n\\nStrategy adventure game; Renowned Explorers just released with a 25% loyalty discount for   Reus players!";
				newsLinkText = "Find out more";
			}

			// With news, the store button sits under the text in its own panel, offset to the
			// right; without news, it joins the wiki button in the extra stack.
			if (!string.IsNullOrEmpty(newsText) && !string.IsNullOrEmpty(newsLinkText))
			{
				newsPanel = new StackPanel();
				newsPanel.Style = "NewsButtonStack";
				newsPanel.Margin = new Vector4(450, 0, 0, 0);
				newsPanel.MaxWidth = 400;

				var newsTextBlock = new RichTextBlock();
				newsTextBlock.Style = "NewsText";
				newsTextBlock.Text = newsText;
				newsTextBlock.Margin = new Vector4(0, 0, 0, 15);
				newsTextBlock.TextAlignment = QuaviBex.UI.TextAlignment.Left;
				newsPanel.VisualChildren.Add(newsTextBlock);

				moreGamesBtn = new Button();
				moreGamesBtn.Margin = new Vector4(4, 4, 4, 0);
				moreGamesBtn.ContentStyle = "RichButtonText";
				moreGamesBtn.Content = new RichTextBlock(string.Format("{0}\\n[Small:{1}]", newsLinkText, Reus.Localization.L.Get(Reus.Localization.LK.WikiSubtitle)));
				moreGamesBtn.HorizontalAlignment = QuaviBex.UI.HorizontalAlignment.Right;
				moreGamesBtn.Click += moreGamesBtn_Click;
				newsPanel.VisualChildren.Add(moreGamesBtn);

				this.VisualChildren.Add(this.newsPanel);
			}
			else
			{
				moreGamesBtn = new Button();
				moreGamesBtn.Margin = new Vector4(4, 4, 4, 4);
				moreGamesBtn.ContentStyle = "RichButtonText";
				moreGamesBtn.Content = new RichTextBlock(string.Format("{0}\\n[Small:{1}]", "More Games", Reus.Localization.L.Get(Reus.Localization.LK.WikiSubtitle)));
				moreGamesBtn.Click += moreGamesBtn_Click;
				this.buttonPanelExtra.VisualChildren.Add(moreGamesBtn);
			}


		}

		/// <summary>
		/// Both layouts share this handler, which passes a fixed store page address to
		/// Steam.ActivateWebPage.
		/// </summary>
		void moreGamesBtn_Click(object sender, EventArgs e)
		{
			Steam.ActivateWebPage("http://store.steampowered.com/app/296970");
		}

		/// <summary>
		/// The stacks are disabled first. This blocks further clicks, and because OnKeyPressed
		/// checks buttonPanel.IsEnabled, Escape cannot open a second dialog while this one is up.
		/// </summary>
		void OnQuitClicked(object sender, EventArgs e)
		{
			this.buttonPanel.IsEnabled = false;
			this.buttonPanelExtra.IsEnabled = false;

			this.quitPanel = new ConfirmDialog(L.Get(LK.DialogQuit));
			this.quitPanel.Canceled += this.OnQuitCanceled;
			this.quitPanel.Confirmed += this.OnQuitConfirmed;
			
			// The dialog goes into the parent, not this panel, so it is not a child of the stacks
			// being disabled and dimmed; the parent is then re-measured so the dialog is laid out.
			this.Parent.Children.Add(this.quitPanel);
			((UIControl)this.Parent).InvalidateMeasure();


			// The dialog's opacity is animated toward 1 while both stacks dim to 0.2, so the
			// stacks stay faintly visible behind it; every animation uses a duration of 0.2 with a
			// quadratic ease.
			var animationService = this.Environment.Services.GetService<IAnimationService>();
			animationService.StartAnimation(
				new SingleTargetAnimation(1, 0.2f, new QuadraticEase()),
				quitPanel.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());

			animationService.StartAnimation(
				new SingleTargetAnimation(0.2f, 0.2f, new QuadraticEase()),
				buttonPanel.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());

			animationService.StartAnimation(
				new SingleTargetAnimation(0.2f, 0.2f, new QuadraticEase()),
				buttonPanelExtra.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());
		}

		/// <summary>
		/// Closing the game is left to QuitClicked subscribers; if none are attached, confirming
		/// does nothing and the dialog stays open.
		/// </summary>
		void OnQuitConfirmed(object sender, EventArgs e)
		{
			if (this.QuitClicked != null)
				this.QuitClicked(this, EventArgs.Empty);
		}
		
		void OnQuitCanceled(object sender, EventArgs e)
		{
			var animationService = this.Environment.Services.GetService<IAnimationService>();
			// The handle for the dialog's fade to 0 is kept so the dialog can be destroyed when
			// that animation finishes.
			var hideQuit = animationService.StartAnimation(
				new SingleTargetAnimation(0, 0.2f, new QuadraticEase()),
				quitPanel.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());

			animationService.StartAnimation(
				new SingleTargetAnimation(1, 0.2f, new QuadraticEase()),
				buttonPanel.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());

			animationService.StartAnimation(
				new SingleTargetAnimation(1, 0.2f, new QuadraticEase()),
				buttonPanelExtra.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());

			// A local copy is captured so the callback destroys this dialog even if a later quit
			// click reassigns quitPanel before the fade ends.
			var closingPanel = this.quitPanel;
			hideQuit.AnimationFinished += (s, ev) =>
			{
				closingPanel.Destroy();
			};

			// The stacks are re-enabled at once, while they are still fading in, so the buttons
			// respond before they are fully opaque.
			this.buttonPanel.IsEnabled = true;
			this.buttonPanelExtra.IsEnabled = true;
		}

		protected override bool OnKeyPressed(Keys key, bool repetition)
		{
			// Escape needs this menu to be active, visible and enabled and not behind the quit
			// dialog; key repeats are ignored.
			if (key == Keys.Escape && this.IsVirtualActive() && this.buttonPanel.IsEnabled && this.ActualIsVisible && this.ActualIsEnabled && !repetition)
			{
				if (this.canEscape)
				{
					this.OnQuitClicked(this, EventArgs.Empty);
					// Returning true marks Escape as handled; every other key, and Escape when
					// blocked, returns false.
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Call this when the menu is shown again, so Escape has no effect until OnUpdate next
		/// runs.
		/// </summary>
		public void Shown()
		{
			this.canEscape = false;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			this.canEscape = true;
		}

	}
}
