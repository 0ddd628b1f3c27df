/*
 * Builds and runs the panel shown when a game ends, either in defeat (any giant dead or dying) or
 * after an objective is met. OnLoad must run first: it fetches the audio and content services and
 * creates the text blocks, achievement list and buttons that OnEndGame later fills in. OnEndGame
 * sorts the end-game unlocks, lists those already unlocked, queues the rest and waits for the
 * panel's opacity to change. That change starts a chain of coroutines, ticked from OnUpdate, that
 * levels up or slides in one queued achievement, waits, and calls AddAchievementsAnimated again
 * until the queue is empty. The finish and continue buttons push any remaining unlocks and
 * level-ups through before raising their events.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Actions;
using Reus.Controller;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using Reus.Unlock;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QuaviBex;
using QuaviBex.Game;
using QuaviBex.UI.Controls;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Audio;
using QuaviBex.Coroutines;
using QuaviBex.UI;

#endregion

namespace Reus.MainMenu
{
	/// <summary>
	/// Displayed after an Endgame event (level increased or defeat).
	/// </summary>
	internal class EndGameMenu : StackPanel
	{
		/// <summary>
		/// Read in OnLoad for the game mode and tutorial index that shape the buttons and subtext,
		/// and in OnEndGame for the planet size.
		/// </summary>
		private readonly PlanetController controller;
		private Planet planet;
		/// <summary>
		/// Starts as an empty array, so after a defeat, when CheckEndGameUnlocks is not called, the
		/// loops in OnEndGame and EnsureUnlocksUnlocked have nothing to do.
		/// </summary>
		private Unlockable<EndGameUnlockCondition>[] unlocks = new Unlockable<EndGameUnlockCondition>[0];
		/// <summary>
		/// Holds the still-locked unlocks in the sorted order of unlocks; AddAchievementsAnimated
		/// dequeues one per step of the animation chain.
		/// </summary>
		private Queue<Unlockable<EndGameUnlockCondition>> animatingUnlocks;
		private IActualUnlockable[] levelUpUnlocks;
		/// <summary>
		/// Ticked once per OnUpdate; every delay and follow-up step of the end-game sequence runs
		/// inside it.
		/// </summary>
		private readonly CoroutineCollection coroutines = new CoroutineCollection();
		private const float AchievementAppearDuration = 0.5f;

		private Button finishButton;
		private Button continueButton;
		private RichTextBlock achievementText;
		private RichTextBlock citiesText;
		private RichTextBlock prosperityText;
		private ContentManager contentManager;
		/// <summary>
		/// Plain container for achievement and level-up controls; each child is placed by its top
		/// margin rather than by a stacking panel, so any code that adds children computes those
		/// margins itself.
		/// </summary>
		private UIControl achievementHolder;
		private RichTextBlock nextLevelText;
		private RichTextBlock headerText;
		private RichTextBlock unlockTextDescription;
		/// <summary>
		/// occurs when the user wants to return to the main menu.
		/// </summary>
		public event EventHandler<EventArgs> FinishClicked;
		/// <summary>
		/// occurs when the user wants to continue the game after the victory check.
		/// </summary>
		public event EventHandler<EventArgs> ContinueClicked;
		private AudioManager audioManager;
		/// <summary>
		/// Kept across calls and passed by reference to AnimateUnlockIcon, so that control can read
		/// and change it for each newly unlocked achievement.
		/// </summary>
		private int unlockedIndex = 0;
		/// <summary>
		/// Row of 48-pixel icons for the enabled game settings, filled by AddGameSettingsImage.
		/// </summary>
		private StackPanel gameModeSettingsPanel;

		public EndGameMenu(PlanetController controller)
		{
			this.controller = controller;
			Style = "Menu";

			this.RenderTransformOrigin = new Vector2(.5f, .5f);

			this.Width = 1000;
			this.Orientation = Orientation.Vertical;

			// Ties visibility to opacity: any coerced opacity above zero shows the menu and zero
			// hides it, so fading the menu in or out also switches its visibility.
			this.Properties.Get(UIControl.OpacityPropertyMeta).Changed += delegate(object s, GamePropertyEventArgs<float> e) { this.IsVisible = e.CoercedValue > 0; };
		}

		/// <summary>
		/// Fills the controls created in OnLoad, so it must be called after OnLoad; before that,
		/// achievementHolder and the text blocks are still null.
		/// </summary>
		public void OnEndGame(Planet planet, int tutorialIndex)
		{
			this.planet = planet;

			// A single dead or dying giant counts as defeat; otherwise the game ended in success.
			bool defeat = planet.Giants.Any(g => g.IsDead || g.IsDying);

			if (!defeat)
			{
				this.unlocks = UnlockManager.Instance.CheckEndGameUnlocks(planet, out levelUpUnlocks);
				// Unlocked entries come first, each group sorted by name descending. For names B
				// and A already unlocked and D and C still locked, the order is B, A, D, C.
				this.unlocks = this.unlocks.OrderByDescending(u => u.IsUnlocked).ThenByDescending(u => u.Name).ToArray();
			}
			else
			{
				this.achievementHolder.Children.Add(this.unlockTextDescription);
				this.unlockTextDescription.Text = L.Get(LK.BABYLON);
			}

			// After a success with no end-game unlocks at all, the description text goes into the
			// empty achievement list instead.
			if (!defeat)
			{
				if (unlocks.Length == 0)
				{
					this.achievementHolder.Children.Add(this.unlockTextDescription);
					this.unlockTextDescription.Text = L.Get(LK.DIKTATOR);
				}
			}

			// The objective text.
			headerText.Text = GetEndGameText(planet.GameMode, tutorialIndex);

			// Only show continue button when level up.
			continueButton.IsVisible = !defeat;

			// Only show subtext outside of tutorial mode.
			if (planet.GameMode != GameMode.Tutorial)
			{
				prosperityText.Text = L.Get(LK.Prosperity, (int)planet.Prosperity);
				citiesText.Text = L.Get(LK.CITIES, planet.Civilizations.Count);
				UpdateAchievementText();
			}

			// Add newly unlocked achievements (Which are shown in reverse order, descending by name).
			int numAdded = 0;
			// Reversing the sorted array puts the unlocked group last in ascending name order; in
			// the example above this yields A then B, so A takes the top slot.
			var unlocksUnlocked = this.unlocks.Reverse().Where(u => u.IsUnlocked);
			foreach (var unlockControl in unlocksUnlocked.Select(u => new AchievementControl(u)))
			{
				// Stacks each control by top margin: with a control height of 60, the first gets
				// top 5, the second 70, the third 135.
				unlockControl.Margin = new Vector4(5, 5 + (unlockControl.Height + 5) * numAdded++, 9, 0);
				this.achievementHolder.Children.Add(unlockControl);
			}

			// Locked unlocks keep descending name order, so D is dequeued before C; each is
			// inserted at the front, leaving C on top once both are shown.
			animatingUnlocks = new Queue<Unlockable<EndGameUnlockCondition>>(this.unlocks.Where(u => !u.IsUnlocked));

			// The sequence starts on the next opacity change, normally when the caller fades the
			// menu in; the handler removes itself, so it runs once per OnEndGame.
			Properties.Get(UIControl.OpacityPropertyMeta).Changed += OnFullOpacityReached;

			// A size icon appears only for planets that are not medium; the texture name uses the
			// lowercase size name.
			this.AddGameSettingsImage(controller.Planet.Settings.PlanetSize != Model.PlanetSize.Medium, string.Format("Textures/Icons/GameplayIcon/gameplayicon_planet{0}", planet.Settings.PlanetSize.ToString().ToLower()), string.Format("{0} planet", planet.Settings.PlanetSize));

			this.AddGameSettingsImage(planet.Settings.ExplorerMode, "Textures/Icons/GameplayIcon/gameplayicon_explorermode", "Explorer Mode");
			this.AddGameSettingsImage(planet.Settings.GodMode, "Textures/Icons/GameplayIcon/gameplayicon_godmode", "God Mode");
			this.AddGameSettingsImage(planet.Settings.MaxMode, "Textures/Icons/GameplayIcon/gameplayicon_maxmode", "Max Mode");
			this.AddGameSettingsImage(planet.Settings.NoPause, "Textures/Icons/GameplayIcon/gameplayicon_npausemode", "Pause Mode");
			this.AddGameSettingsImage(planet.Settings.RandomStart, "Textures/Icons/GameplayIcon/gameplayicon_randomstartmode", "Random Start");
			this.AddGameSettingsImage(planet.Settings.SpeedMode, "Textures/Icons/GameplayIcon/gameplayicon_speedmode", "Speed Mode");
			this.AddGameSettingsImage(planet.Settings.TitanMode, "Textures/Icons/GameplayIcon/gameplayicon_titamode", "Titan Mode");
		}

		/// <summary>
		/// Does nothing when the setting is off, so only enabled settings get an icon; the texture
		/// is loaded through the content manager fetched in OnLoad.
		/// </summary>
		private void AddGameSettingsImage(bool enabled, string textureName, string tooltip)
		{
			if (!enabled) return;

			Image planetSizeImage = new Image();
			planetSizeImage.Texture = this.contentManager.Load<Texture2D>(textureName);
			planetSizeImage.ToolTip = tooltip;
			planetSizeImage.Width = 48;
			planetSizeImage.Height = 48;
			planetSizeImage.Margin = new Vector4(5, 0, 5, 0);
			this.gameModeSettingsPanel.VisualChildren.Add(planetSizeImage);
		}

		private void OnFullOpacityReached(object sender, GamePropertyEventArgs<float> e)
		{
			// Unsubscribing first keeps later opacity changes, such as a fade-out, from starting
			// the sequence again.
			Properties.Get(UIControl.OpacityPropertyMeta).Changed -= OnFullOpacityReached;
			StartEndGameSequence();
		}

		private void StartEndGameSequence()
		{
			IAnimationService animationService = this.Environment.Services.GetService<IAnimationService>();
			// The first step waits 0.8 seconds before anything is added.
			this.coroutines.StartCoroutine(WaitAndAddAchievementAnimated(animationService, 0.8f));
		}

		/// <summary>
		/// One link of the animation chain: wait for the delay, then run AddAchievementsAnimated
		/// once.
		/// </summary>
		private IEnumerator WaitAndAddAchievementAnimated(IAnimationService animationService, float delay)
		{
			yield return WaitForSeconds(delay);

			AddAchievementsAnimated(animationService);
		}

		/// <summary>
		/// Each call performs at most one step: a level-up, one achievement, or, once the queue is
		/// empty, saving the unlock state. The animation a step starts schedules the next call, so
		/// the steps run one after another rather than together.
		/// </summary>
		private void AddAchievementsAnimated(IAnimationService animationService)
		{
			// A level-up comes before any achievement whenever GetLevelupAchievementCount reports
			// zero and leveling is possible, so several level-ups can run in a row.
			if (UnlockManager.Instance.GetLevelupAchievementCount() == 0 && UnlockManager.Instance.CanLevel)
			{
				AddLevelUpAnimated(animationService);
				return;
			}

			if (animatingUnlocks.Count == 0)
			{
				// Saving happens here only at the end of the chain; if a button is clicked
				// earlier, EnsureUnlocksUnlocked saves instead.
				UnlockManager.Instance.Serialize();
				return;
			}

			Unlockable<EndGameUnlockCondition> unlock = animatingUnlocks.Dequeue();
			AchievementControl unlockControl = new AchievementControl(unlock);

			this.AddAchievementAnimated(animationService, unlockControl);
		}

		/// <summary>
		/// Shows the level number after the current one, shifts the existing entries down, then
		/// levels up and refreshes the texts while the new control slides in.
		/// </summary>
		private void AddLevelUpAnimated(IAnimationService animationService)
		{
			// Create new LevelUpControl that will get animated and added to the front
			LevelUpControl levelUpControl = new LevelUpControl(UnlockManager.Instance.Level + 1);

			// Animate all previous achievements
			for (int i = 0; i < achievementHolder.Children.Count; i++)
			{
				// Child i moves to slot i + 1, spaced by the new control's height; with height 60,
				// child 0 goes from top 5 to 70, leaving slot 0 free.
				Vector4FromToAnimation achievementMoveAnimation = new Vector4FromToAnimation(
					achievementHolder.Children[i].GetValue(UIControl.MarginPropertyMeta),
					new Vector4(5, 5 + (levelUpControl.Height + 5) * (i + 1), 9, 0), 0.25f, new QuadraticEase(EasingMode.EaseOut));
				// UpdateAndApply pushes the first frame at once, so the shift starts in the same
				// frame as the insert.
				animationService.StartAnimation(achievementMoveAnimation, achievementHolder.Children[i].Properties.Get(UIControl.MarginPropertyMeta), null).UpdateAndApply();
			}

			// Animate in
			levelUpControl.Opacity = 0f;
			achievementHolder.Children.Insert(0, levelUpControl);
			achievementHolder.InvalidateMeasure();
			// Leveling up here changes what GetLevelupAchievementCount and CanLevel report, which
			// decides the next step of the chain.
			UnlockManager.Instance.LevelUp();

			UpdateAchievementText();

			audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/LevelUp_Woosh");

			SingleFromToAnimation opacityAni = new SingleFromToAnimation(0, 1, 0.25f);
			// Slides in from one list-width to the left over half a second, while the opacity
			// animation fades in over a quarter second.
			Vector2FromToAnimation slideAni = new Vector2FromToAnimation(new Vector2(-achievementHolder.ActualWidth, 0), Vector2.Zero, .5f, new QuarticEase(EasingMode.EaseOut));
			animationService.StartAnimation(opacityAni, levelUpControl.Properties.Get(UIControl.OpacityPropertyMeta));
			AnimationController animationController = animationService.StartAnimation(slideAni, levelUpControl.Properties.Get(UIControl.RenderTranslationPropertyMeta));
			// Only the slide's completion continues the chain, after a further half-second pause.
			animationController.AnimationFinished += delegate 
			{
				this.coroutines.StartCoroutine(WaitAndAddAchievementAnimated(animationService, .5f));
			};
		}

		/// <summary>
		/// Same layout shift and slide-in as AddLevelUpAnimated, but for one achievement, which is
		/// unlocked as it appears.
		/// </summary>
		private void AddAchievementAnimated(IAnimationService animationService, AchievementControl achievementControl)
		{
			// Animate all previous achievements
			for (int i = 0; i < achievementHolder.Children.Count; i++)
			{
				Vector4FromToAnimation achievementMoveAnimation = new Vector4FromToAnimation(
					achievementHolder.Children[i].GetValue(UIControl.MarginPropertyMeta), 
					new Vector4(5, 5 + (achievementControl.Height + 5) * (i + 1), 9, 0), 0.25f, new QuadraticEase(EasingMode.EaseOut));
				animationService.StartAnimation(achievementMoveAnimation, achievementHolder.Children[i].Properties.Get(UIControl.MarginPropertyMeta), null).UpdateAndApply();
			}

			// Animate in
			achievementControl.Opacity = 0f;
			achievementHolder.Children.Insert(0, achievementControl);
			achievementHolder.InvalidateMeasure();

			// Read before Unlock so the follow-up knows whether to play the unlock icon animation.
			bool wasUnlocked = achievementControl.Unlockable.IsUnlocked;
			achievementControl.Unlockable.Unlock();
			UpdateAchievementText();

			audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/Achievement_Woosh");

			SingleFromToAnimation opacityAni = new SingleFromToAnimation(0, 1, 0.25f);
			Vector2FromToAnimation slideAni = new Vector2FromToAnimation(new Vector2(-achievementHolder.ActualWidth, 0), Vector2.Zero, .5f, new QuarticEase(EasingMode.EaseOut));
			animationService.StartAnimation(opacityAni, achievementControl.Properties.Get(UIControl.OpacityPropertyMeta));
			AnimationController animationController = animationService.StartAnimation(slideAni, achievementControl.Properties.Get(UIControl.RenderTranslationPropertyMeta));
			animationController.AnimationFinished += delegate 
			{
				// The follow-up waits on the icon and then resumes the chain.
				this.coroutines.StartCoroutine(AchievementAddedWaitForIcon(animationService, achievementControl, wasUnlocked));
			};
		}

		private IEnumerator AchievementAddedWaitForIcon(IAnimationService animationService, AchievementControl achievementControl, bool wasUnlocked)
		{
			// Short pause after the slide-in before the icon reacts.
			yield return WaitForSeconds(0.3f);

			if (!wasUnlocked)
			{
				// The achievement has been unlocked now, lets show it has that
				achievementControl.AnimateUnlockIcon(animationService, 0.4f, ref unlockedIndex);

				// Newly unlocked achievements get a 0.5-second pause after the icon animation
				// starts; already unlocked ones move on after 0.2 seconds. The nested enumerator
				// is handed to the coroutine runner.
				yield return WaitAndAddAchievementAnimated(animationService, 0.5f);
			}
			else
			{
				yield return WaitAndAddAchievementAnimated(animationService, 0.2f);
			}
		}

		/// <summary>
		/// Yields null on each tick until the stopwatch passes the delay, so it measures wall-clock
		/// time from its first step, not game time; a delay of zero or less ends on the first step
		/// without yielding.
		/// </summary>
		private static IEnumerator WaitForSeconds(float delay)
		{
			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();
			while (stopWatch.Elapsed.TotalSeconds < delay)
			{
				yield return null;
			}
			stopWatch.Stop();
		}

		/// <summary>
		/// Builds the layout in order: settings icon row, header, the four subtext blocks outside
		/// the tutorial, achievement list, then buttons. OnEndGame depends on these fields being
		/// set.
		/// </summary>
		protected override void OnLoad()
		{
			base.OnLoad();

			audioManager = this.Environment.Services.GetService<AudioManager>();
			contentManager = this.Environment.Services.GetService<ContentManager>();

			gameModeSettingsPanel = new StackPanel();
			gameModeSettingsPanel.Orientation = Orientation.Horizontal;
			gameModeSettingsPanel.VerticalAlignment = VerticalAlignment.Top;
			gameModeSettingsPanel.HorizontalAlignment = HorizontalAlignment.Center;
			
			// A top margin of -68 (icon height 48 plus 20) lifts the icon row above the menu's top
			// edge, leaving a 20-pixel gap beneath it.
			gameModeSettingsPanel.Margin = new Vector4(0f, -48 - 20f, 0f, 20f);
			gameModeSettingsPanel.Height = 48;
			this.VisualChildren.Add(gameModeSettingsPanel);

			// Objective text; shows the reason of success/failure at the end of the game.
			headerText = new RichTextBlock();
			headerText.Font = "Button";
			headerText.HorizontalAlignment = HorizontalAlignment.Left;
			headerText.Margin = new Vector4(30, 0, 30, 20);
			headerText.WrapText = true;
			this.VisualChildren.Add(headerText);

			// Only show subtext outside of tutorial mode (hackily, since endlessmode isn't cleanly separated yet).
			if (controller.Planet.GameMode != GameMode.Tutorial)
			{
				prosperityText = new RichTextBlock();
				prosperityText.Font = "ButtonSmall";
				prosperityText.HorizontalAlignment = HorizontalAlignment.Left;
				prosperityText.Margin = new Vector4(30, 0, 30, 0);
				prosperityText.WrapText = true;
				prosperityText.Foreground = new Color(241, 213, 85);
				this.VisualChildren.Add(prosperityText);

				citiesText = new RichTextBlock();
				citiesText.Font = "ButtonSmall";
				citiesText.HorizontalAlignment = HorizontalAlignment.Left;
				citiesText.Margin = new Vector4(30, 0, 30, 0);
				citiesText.WrapText = true;
				citiesText.Foreground = new Color(241, 213, 85);
				this.VisualChildren.Add(citiesText);

				achievementText = new RichTextBlock();
				achievementText.Font = "ButtonSmall";
				achievementText.HorizontalAlignment = HorizontalAlignment.Left;
				achievementText.Margin = new Vector4(30, 0, 30, 20);
				achievementText.WrapText = true;
				achievementText.Foreground = new Color(241, 213, 85);
				this.VisualChildren.Add(achievementText);

				nextLevelText = new RichTextBlock();
				nextLevelText.Font = "ButtonSmall";
				nextLevelText.HorizontalAlignment = HorizontalAlignment.Left;
				nextLevelText.Margin = new Vector4(30, 0, 30, 20);
				nextLevelText.WrapText = true;
				nextLevelText.Foreground = new Color(241, 213, 85);
				this.VisualChildren.Add(nextLevelText);
			}

			// Newly unlocked achievements:
			ScrollViewer achievementListViewer = new ScrollViewer();
			achievementListViewer.Style = "AchievementScrollBox";
			achievementListViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

			achievementHolder = new UIControl();
			achievementHolder.HorizontalAlignment = HorizontalAlignment.Stretch;
			achievementHolder.Margin = new Vector4(0, 0, 0, 10);
			achievementListViewer.Content = achievementHolder;
			this.VisualChildren.Add(achievementListViewer);

			StackPanel buttonPanel = new StackPanel();
			buttonPanel.Orientation = Orientation.Horizontal;
			buttonPanel.HorizontalAlignment = HorizontalAlignment.Left;


			// Button to start next level after completing an objective.
			continueButton = new Button();
			continueButton.Style = "Button";
			// The label depends on the mode: tutorial index 3, the other tutorial steps and
			// non-tutorial games each get their own text.
			continueButton.SetValue(ContentControl.ContentProperty, new TextBlock(this.controller.Planet.GameMode == GameMode.Tutorial ? (this.controller.Planet.TutorialIndex == 3 ? L.Get(LK.JUDAISM) : L.Get(LK.CONTINUELEARN)) : L.Get(LK.LARAMIE)));
			continueButton.Margin = new Vector4(4, 4, 20, 4);
			continueButton.Click += delegate(object s, EventArgs e)
			{
				// we have to do this, otherwise the flora has been cleared up in some cases!
				EnsureUnlocksUnlocked();
				ContinueClicked(s, e);
			};

			// Created here but added to achievementHolder only by OnEndGame, after a defeat or a
			// success with no unlocks.
			unlockTextDescription = new RichTextBlock();
			unlockTextDescription.WrapText = true;
			unlockTextDescription.TextAlignment = TextAlignment.Center;
			unlockTextDescription.HorizontalAlignment = HorizontalAlignment.Left;
			unlockTextDescription.VerticalAlignment = VerticalAlignment.Top;
			unlockTextDescription.Margin = new Vector4(20, 5, 20, 0);
			unlockTextDescription.Font = "Button";


			// The "finish" button that returns the player to the main-menu.
			finishButton = new Button();
			finishButton.Style = "Button";
			finishButton.SetValue(ContentControl.ContentProperty, new TextBlock(this.controller.Planet.GameMode == GameMode.Tutorial ? L.Get(LK.FINISHLEARN) : L.Get(LK.FINESS)));
			finishButton.Click += delegate(object s, EventArgs e) { EnsureUnlocksUnlocked(); FinishClicked(s, e); };

			// Button order differs between tutorial mode and regular games.
			if(this.controller.Planet.GameMode != GameMode.Tutorial)
			{
				buttonPanel.VisualChildren.Add(continueButton);
				buttonPanel.VisualChildren.Add(finishButton);
			}
			else
			{
				buttonPanel.VisualChildren.Add(finishButton);
				buttonPanel.VisualChildren.Add(continueButton);
			}

			this.VisualChildren.Add(buttonPanel);
		}

		/// <summary>
		/// Brings the saved state to where the full animation chain would have left it, in case the
		/// player clicks before it ends: unlocks everything still locked, levels up while leveling
		/// is possible and no achievements are required, then saves.
		/// </summary>
		private void EnsureUnlocksUnlocked()
		{
			foreach (var u in this.unlocks)
			{
				if (!u.IsUnlocked)
				{
					u.Unlock();
				}
			}

			while (UnlockManager.Instance.CanLevel && UnlockManager.Instance.GetLevelupAchievementCount() <= 0)
			{
				UnlockManager.Instance.LevelUp();
			}

			UnlockManager.Instance.Serialize();
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			// Advances every running coroutine of the end-game sequence once per frame; without
			// this tick the delays never end.
			this.coroutines.Tick();
		}

		/// <summary>
		/// Tutorial steps 0 to 2 have their own texts; any other index, and every non-tutorial
		/// game, falls through to the giant check.
		/// </summary>
		private string GetEndGameText(GameMode mode, int tutorialIndex)
		{
			if (mode == GameMode.Tutorial)
			{
				switch (tutorialIndex)
				{
					case 0:
						return L.Get(LK.SYRACUSE);
					case 1:
						return L.Get(LK.HINDU);
					case 2:
						return L.Get(LK.FICTIONAL);
				}
			}

			// The first fully dead giant names the reason; a giant that is only dying gives the
			// other text.
			Giant deadGiant = planet.Giants.FirstOrDefault(g => g.IsDead);
			if (deadGiant != null)
				return L.Get(LK.JAPAN, deadGiant.Type);
			else
				return L.Get(LK.TRAPEZOHEDRON);
		}

		/// <summary>
		/// Shows unlocked against total end-game unlocks of level 3 or lower, plus the next-level
		/// line while leveling is possible.
		/// </summary>
		private void UpdateAchievementText()
		{
			if (planet.GameMode != GameMode.Tutorial)
			{
				achievementText.Text = L.Get(LK.ARMENIA, UnlockManager.Instance.EndGameUnlocks.Count(e => e.IsUnlocked && e.Level <= 3), UnlockManager.Instance.EndGameUnlocks.Count(e => e.Level <= 3));
				// The assignment inside the condition sets the line's visibility and then tests
				// it, so the count is refreshed only while the line is shown.
				if (nextLevelText.IsVisible = UnlockManager.Instance.CanLevel)
				{
					nextLevelText.Text = L.Get(LK.UNITED, UnlockManager.Instance.GetLevelupAchievementCount());
				}
			}
		}
	}
}
