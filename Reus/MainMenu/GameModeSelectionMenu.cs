/*
 * Builds and runs the game-mode selection menu: a mode carousel, a time-limit carousel shown only
 * for Era, a tutorial carousel shown only for Tutorial, a description box, and Back/Advanced/Start
 * buttons. Completed-tutorial achievements and the unlock manager's level decide which choices can
 * start, and the Start button's enabled state is copied onto the carousels. Each selection change
 * updates visibility, the Start button and the description text. Start raises StartClicked with
 * the chosen mode, the settings object edited in the advanced menu, and the time limit or tutorial
 * index. Back and Escape raise BackClicked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Reus.Localization;
using Reus.Model;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using System;
using System.Collections.Generic;
using System.Text;

namespace Reus.MainMenu {

	internal class GameModeSelectionMenu : UIControl {

		private Button backButton, startButton, advancedButton;
		private Carousel gameModeCarousel, timeLimitCarousel;
		private OptionControl timeLimitControl;
		private RichTextBlock descriptionControl;
		private Dictionary<string, string> tooltips;

		/// <summary>
		/// Created in OnLoad. The same object is handed to the advanced options menu for editing
		/// and passed on in StartGameEventArgs, so edits made there reach the started game.
		/// </summary>
		private GameSettings advancedSettings;

		private ContentControl descriptionTextHolder;

		/// <summary>
		/// Indexed by the time-limit carousel's tag minus one, because the tags run 1 to 3; tag 2
		/// gives TimeLimits[1], which is 60 minutes.
		/// </summary>
		private static readonly TimeSpan[] TimeLimits = new[] {
			TimeSpan.FromMinutes(30),
			TimeSpan.FromMinutes(60),
			TimeSpan.FromMinutes(120),
		};

		public event EventHandler<StartGameEventArgs> StartClicked;

		public event EventHandler<EventArgs> BackClicked;

		/// <summary>
		/// Number of tutorials completed, 0 to 3. It is recomputed from achievements each time the
		/// menu becomes visible.
		/// </summary>
		int tutorialsPlayed;

		private OptionControl tutorialIndexControl;
		private Carousel tutorialIndexCarousel;

		private AdvancedGameOptionsMenu advancedOptionsMenu;

		public GameModeSelectionMenu(AdvancedGameOptionsMenu advancedOptionsMenu) {
			this.Style = "Menu";

			this.Width = 800;
			this.Height = 584;

			this.advancedOptionsMenu = advancedOptionsMenu;

			this.HorizontalAlignment = HorizontalAlignment.Center;
			this.VerticalAlignment = VerticalAlignment.Center;

			// Fading the opacity to zero hides the control, and any positive opacity shows it
			// again.
			this.Properties.Get<float>(OpacityPropertyMeta).Changed += (s, e) => this.IsVisible = e.CoercedValue > 0;

			// On each show, the defaults are rebuilt from the current achievements and unlock
			// level, so progress made since the last visit is picked up.
			this.Properties.Get<bool>(IsVisiblePropertyMeta).Changed += (s, e) => {
				if (e.CoercedValue) {
					InitializeDefaultUI();
					SetDescriptionText();
				}
			};
		}

		protected override void OnLoad() {
			base.OnLoad();

			// Must exist before the SetDescriptionText call below, because that method reads
			// advancedSettings.IsNonDefault.
			advancedSettings = new GameSettings();

			var content = this.Environment.Services.GetService<ContentManager>();

			var stackPanel = new StackPanel {
				HorizontalAlignment = HorizontalAlignment.Stretch,
			};

			var titleTextBlock = new TextBlock(L.Get(LK.GameMode_Title)) {
				Font = "Button",
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Vector4(0, 0, 0, 20),
			};
			stackPanel.VisualChildren.Add(titleTextBlock);

			// Option - Game mode
			var modeControl = new OptionControl(L.Get(LK.GameMode_Label));
			gameModeCarousel = new Carousel();
			modeControl.ContentStyle = "Carousel";
			modeControl.Content = gameModeCarousel;

			gameModeCarousel.Properties.Get<int>(Carousel.SelectedChildIndexPropertyMeta).Changed += OnSelectedGameModeChanged;

			// The order here sets the carousel indices used in InitializeDefaultUI: index 0 is
			// Tutorial, index 1 is Era and index 2 is Freeplay.
			gameModeCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_ModeTutorial)) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = GameMode.Tutorial });
			gameModeCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_ModeRushHour)) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = GameMode.Era });
			gameModeCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_ModeSandbox)) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = GameMode.Freeplay });

			stackPanel.VisualChildren.Add(modeControl);

			// Option - Time limit
			timeLimitControl = new OptionControl(L.Get(LK.GameMode_TimeLimit));
			timeLimitCarousel = new Carousel();
			timeLimitControl.ContentStyle = "Carousel";
			timeLimitControl.Content = timeLimitCarousel;

			// The tags 1 to 3 are compared directly against the unlock manager's level, so a limit
			// needs at least that level, and they index TimeLimits after subtracting one.
			timeLimitCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_TimeLimitMinutes, "30")) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = 1 });
			timeLimitCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_TimeLimitMinutes, "60")) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = 2 });
			timeLimitCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_TimeLimitMinutes, "120")) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = 3 });
			// Sets the initial visibility from the current selection; OnSelectedGameModeChanged
			// keeps it in sync afterwards.
			timeLimitControl.IsVisible = (GameMode)gameModeCarousel.SelectedChild.Tag == GameMode.Era;

			timeLimitCarousel.Properties.Get<int>(Carousel.SelectedChildIndexPropertyMeta).Changed += OnSelectedTimeLimitChanged;

			stackPanel.VisualChildren.Add(timeLimitControl);

			// Option - Tutorial index
			tutorialIndexControl = new OptionControl(L.Get(LK.GameMode_TutorialIndex));
			tutorialIndexCarousel = new Carousel();
			tutorialIndexControl.ContentStyle = "Carousel";
			tutorialIndexControl.Content = tutorialIndexCarousel;

			// The tags 0 to 2 are compared with tutorialsPlayed: a tutorial whose tag is greater
			// than the completed count is locked.
			tutorialIndexCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_TutorialIndexOne)) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = 0 });
			tutorialIndexCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_TutorialIndexTwo)) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = 1 });
			tutorialIndexCarousel.VisualChildren.Add(new TextBlock(L.Get(LK.GameMode_TutorialIndexThree)) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Font = "Button", Tag = 2 });
			tutorialIndexControl.IsVisible = (GameMode)gameModeCarousel.SelectedChild.Tag == GameMode.Tutorial;

			tutorialIndexCarousel.Properties.Get<int>(Carousel.SelectedChildIndexPropertyMeta).Changed += OnSelectedTutorialChanged;

			stackPanel.VisualChildren.Add(tutorialIndexControl);


			// Description
			descriptionTextHolder = new ContentControl {
				Style = "DescriptionBox",
				VerticalAlignment = VerticalAlignment.Stretch,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				ContentStyle = "RichTextBlock",
				Padding = new Vector4(14, 14, 14, 14),
				Margin = new Vector4(2, 20, 2, 2),
				Height = (GameMode)gameModeCarousel.SelectedChild.Tag == GameMode.Freeplay ? 330 : 240,
			};
			{
				descriptionTextHolder.Content = descriptionControl = new RichTextBlock(null) {
					VerticalAlignment = VerticalAlignment.Top,
					HorizontalAlignment = HorizontalAlignment.Left,
					Font = "ButtonSmall",
					WrapText = true,
				};

				// Both option carousels are already filled at this point, which matters because
				// SetDescriptionText reads their SelectedChild tags.
				SetDescriptionText();
			}

			stackPanel.VisualChildren.Add(descriptionTextHolder);

			var buttonsHolder = new UIControl {
				HorizontalAlignment = HorizontalAlignment.Stretch,
			};
			{
				backButton = new Button();
				backButton.Content = new TextBlock(L.Get(LK.GameMode_Back));
				backButton.Style = "SmallButton";
				backButton.Click += OnReturnClicked;
				backButton.PressedEvent = "UI/MainMenu_Return";
				backButton.HorizontalAlignment = HorizontalAlignment.Left;
				backButton.VerticalAlignment = VerticalAlignment.Bottom;
				buttonsHolder.Children.Add(backButton);

				var rightButtonsHolder = new StackPanel {
					HorizontalAlignment = HorizontalAlignment.Right,
					VerticalAlignment = VerticalAlignment.Bottom,
					Orientation = Orientation.Horizontal,
				};
				{
					startButton = new Button();
					startButton.Content = new TextBlock(L.Get(LK.GameMode_Start));
					startButton.Style = "SmallButton";
					startButton.Click += OnStartClicked;

					advancedButton = new Button();
					advancedButton.Content = new TextBlock(L.Get(LK.GameMode_Advanced));
					advancedButton.Style = "SmallButton";
					advancedButton.Click += OnAdvancedClicked;

					rightButtonsHolder.VisualChildren.Add(advancedButton);
					rightButtonsHolder.VisualChildren.Add(startButton);
				}
				buttonsHolder.Children.Add(rightButtonsHolder);
			}
			stackPanel.VisualChildren.Add(buttonsHolder);

			this.Children.Add(stackPanel);

			// Called only after every control exists, because it sets the Start and Advanced
			// buttons.
			InitializeDefaultUI();

			CheckStartButtonEnabled();
		}

		private void InitializeDefaultUI() {
			// Takes the highest tutorial achievement that is set. For example, Tutorial_2 set and
			// Tutorial_3 not set gives 2, whatever Tutorial_1 holds.
			tutorialsPlayed = Application.Instance.Achievements[Reus.Model.Achievements.Tutorial_3].IsSet ? 3 : (Application.Instance.Achievements[Reus.Model.Achievements.Tutorial_2].IsSet ? 2 : (Application.Instance.Achievements[Reus.Model.Achievements.Tutorial_1].IsSet ? 1 : 0));

			// With all three tutorials done, the default is index 1, which is Era; otherwise it is
			// index 0, which is Tutorial.
			gameModeCarousel.SelectedChildIndex = tutorialsPlayed == 3 ? 1 : 0;
			// Clamps level minus one into the valid carousel range, so the highest unlocked limit
			// is preselected. Level 1 selects index 0 (30 minutes), and level 5 gives min(4, 2) =
			// 2 (120 minutes).
			timeLimitCarousel.SelectedChildIndex = Math.Max(Math.Min(Singleton<Controller.UnlockManager>.Instance.Level - 1, timeLimitCarousel.VisualChildren.Count - 1), 0);
			// Preselects the next tutorial to play: with one played it picks tag 1, the second
			// tutorial; with all three played it returns to the first.
			tutorialIndexCarousel.SelectedChildIndex = tutorialsPlayed >= 3 ? 0 : tutorialsPlayed;

			// The advanced options are unavailable for tutorials.
			this.advancedButton.IsEnabled = (GameMode)this.gameModeCarousel.SelectedChild.Tag != GameMode.Tutorial;

			CheckStartButtonEnabled();

			tutorialIndexCarousel.IsContentEnabled = this.startButton.IsEnabled;
		}

		private void OnSelectedTutorialChanged(object sender, GamePropertyEventArgs<int> e) {
			CheckStartButtonEnabled();
			tutorialIndexCarousel.IsContentEnabled = this.startButton.IsEnabled;
			SetDescriptionText();
		}

		private void OnSelectedTimeLimitChanged(object sender, GamePropertyEventArgs<int> e) {
			CheckStartButtonEnabled();
			timeLimitCarousel.IsContentEnabled = this.startButton.IsEnabled;
			SetDescriptionText();
		}

		private void OnSelectedGameModeChanged(object sender, GamePropertyEventArgs<int> e) {
			this.timeLimitControl.IsVisible = (GameMode)this.gameModeCarousel.SelectedChild.Tag == GameMode.Era;
			this.tutorialIndexControl.IsVisible = (GameMode)this.gameModeCarousel.SelectedChild.Tag == GameMode.Tutorial;
			this.advancedButton.IsEnabled = (GameMode)this.gameModeCarousel.SelectedChild.Tag != GameMode.Tutorial;
			this.descriptionTextHolder.Height = (GameMode)gameModeCarousel.SelectedChild.Tag == GameMode.Freeplay ? 330 : 240;

			CheckStartButtonEnabled();

			SetDescriptionText();
		}

		/// <summary>
		/// Decides whether Start is allowed for the current selection. Tutorial: allowed when
		/// tutorialsPlayed is at least the tag, so with none played only tag 0 passes. Freeplay:
		/// allowed after two tutorials. Era: allowed after two tutorials and when the level reaches
		/// the time-limit tag. Any other case turns Start off.
		/// </summary>
		private void CheckStartButtonEnabled() {
			var mode = (GameMode)this.gameModeCarousel.SelectedChild.Tag;
			if (mode == GameMode.Tutorial) {
				this.startButton.IsEnabled = tutorialsPlayed >= (int)tutorialIndexCarousel.SelectedChild.Tag;
			} else if (tutorialsPlayed >= 2 && mode == GameMode.Freeplay) {
				this.startButton.IsEnabled = true;
			} else if (tutorialsPlayed >= 2 && mode == GameMode.Era) {
				this.startButton.IsEnabled = Singleton<Controller.UnlockManager>.Instance.Level >= (int)timeLimitCarousel.SelectedChild.Tag;
			} else {
				this.startButton.IsEnabled = false;
			}

			// The Start button's state is mirrored onto the content of all three carousels.
			gameModeCarousel.IsContentEnabled = this.startButton.IsEnabled;
			timeLimitCarousel.IsContentEnabled = this.startButton.IsEnabled;
			tutorialIndexCarousel.IsContentEnabled = this.startButton.IsEnabled;
		}

		private void OnStartClicked(object sender, EventArgs e) {
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot cause a null invocation.
			var handler = this.StartClicked;
			if (handler != null) {
				var mode = (GameMode)this.gameModeCarousel.SelectedChild.Tag;
				// The time limit is filled only for Era and is null otherwise. The tutorial index
				// is the carousel tag for Tutorial and -1 otherwise.
				handler(this, new StartGameEventArgs(
					mode,
					advancedSettings,
					mode == GameMode.Era ? TimeLimits[((int)timeLimitCarousel.SelectedChild.Tag) - 1] : (TimeSpan?)null,
					mode == GameMode.Tutorial ? (int)tutorialIndexCarousel.SelectedChild.Tag : -1));
			}
		}

		private void OnAdvancedClicked(object sender, EventArgs e) {
			// Assumes the virtual screen's parent is a VirtualScreenCollection; otherwise the cast
			// throws.
			var virtualScreen = (VirtualScreenCollection)this.GetVirtualScreen().Parent;
			// PreShow runs before Show so the advanced menu receives this menu, the shared
			// settings object and the current mode before it appears.
			advancedOptionsMenu.PreShow(this, this.advancedSettings, (GameMode)this.gameModeCarousel.SelectedChild.Tag);
			virtualScreen.Show(advancedOptionsMenu);
		}

		private void OnReturnClicked(object sender, EventArgs e) {
			var handler = this.BackClicked;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}

		protected override bool OnKeyPressed(Keys key, bool repetition) {
			// Only the active, visible and enabled menu handles the key, so a hidden or inactive
			// instance does not react to Escape.
			if (this.IsVirtualActive() && this.ActualIsVisible && this.ActualIsEnabled) {
				if (key == Keys.Escape && !repetition) {

					// Escape behaves like Back. It plays the same sound event name the Back button
					// uses, because this path does not go through the button.
					OnReturnClicked(this, EventArgs.Empty);

					var audioManager = this.Environment.Services.GetService<AudioManager>();
					audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return");

					// Returning true consumes the key so it is not passed on to the base handler.
					return true;
				}
			}
			return base.OnKeyPressed(key, repetition);
		}

		/// <summary>
		/// Rebuilds the description from scratch on each call: first the text for the selected
		/// mode, then any notes about locked choices, and last the advanced-settings note.
		/// </summary>
		private void SetDescriptionText() {
			var builder = new StringBuilder();

			if ((GameMode)this.gameModeCarousel.SelectedChild.Tag == GameMode.Tutorial) {
				builder.Append(L.Get(LK.GameMode_DescTutorial));
			}
			if ((GameMode)this.gameModeCarousel.SelectedChild.Tag == GameMode.Freeplay) {
				builder.Append(L.Get(LK.GameMode_DescSandbox));
			}
			if ((GameMode)this.gameModeCarousel.SelectedChild.Tag == GameMode.Era) {
				builder.Append(L.Get(LK.GameMode_DescRushHour));
			}
			// Notes a time limit above the current level. For example, at level 1 with tag 3, the
			// note names TimeLimits[2], which is 120 minutes.
			if ((GameMode)this.gameModeCarousel.SelectedChild.Tag == GameMode.Era && (int)this.timeLimitCarousel.SelectedChild.Tag > Singleton<Controller.UnlockManager>.Instance.Level) {
				// In C# source "\\n" is a backslash followed by n, not a newline character; the
				// text control receives these characters as written.
				builder.Append("\\n\\n");
				builder.Append(L.Get(LK.GameMode_DescRushTimeLimitLocked, L.Get(LK.GameMode_TimeLimitMinutes, TimeLimits[(int)this.timeLimitCarousel.SelectedChild.Tag - 1].TotalMinutes)));
			}

			// Freeplay and Era both stay locked until two tutorials are done, matching
			// CheckStartButtonEnabled.
			if ((GameMode)this.gameModeCarousel.SelectedChild.Tag != GameMode.Tutorial && tutorialsPlayed < 2) {
				builder.Append("\\n\\n");
				builder.Append(L.Get(LK.GameMode_DescTutorialLocked));
			}

			// Since the tags stop at 2, a tag above tutorialsPlayed can only happen with 0 or 1
			// tutorials played, which are the two cases below.
			if ((GameMode)this.gameModeCarousel.SelectedChild.Tag == GameMode.Tutorial && (int)this.tutorialIndexCarousel.SelectedChild.Tag > tutorialsPlayed) {
				builder.Append("\\n\\n");

				if (tutorialsPlayed == 0) {
					builder.Append(L.Get(LK.GameMode_DescTutorialFirstLocked));
				} else if (tutorialsPlayed == 1) {
					builder.Append(L.Get(LK.GameMode_DescTutorialSecondLocked));
				}
			}

			// Appends a note when the advanced settings differ from the defaults for the selected
			// mode.
			if(this.advancedSettings.IsNonDefault((GameMode)this.gameModeCarousel.SelectedChild.Tag)) {
				builder.Append("\\n\\nAlt mode is enabled: You can unlock all but the most difficult developments.");
			}

			this.descriptionControl.Text = builder.ToString();
		}

		/// <summary>
		/// Carries the start request to StartClicked handlers. Its values are set once in the
		/// constructor and are read-only to callers.
		/// </summary>
		public class StartGameEventArgs : EventArgs {

			public StartGameEventArgs(GameMode mode, GameSettings settings, TimeSpan? timeLimit, int tutorialIndex) {
				this.Mode = mode;
				this.TimeLimit = timeLimit;
				this.TutorialIndex = tutorialIndex;
				this.Settings = settings;
			}

			public GameMode Mode { get; private set; }

			public TimeSpan? TimeLimit { get; private set; }

			public int TutorialIndex { get; private set; }

			public GameSettings Settings { get;private set; }
		}
	}
}
