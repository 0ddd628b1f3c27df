/*
 * Builds the pre-game menu panel. It shows icons for the active game settings, text about what
 * this run can unlock, the player's level progress, a paged list of up to three locked
 * achievements, and a start button. OnLoad creates every child control, including startTheGame, so
 * StartClicked can only be subscribed after OnLoad has run; before that the accessor dereferences
 * a null field. The achievements currently shown are written to the planet's AdvertisedUnlocks,
 * both at load and on each page change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuaviBex;
using Reus.Model;
using Reus.Controller;
using Reus.Unlock;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Reus.Unlock.UnlockConditions;
using Reus.Localization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Reus.MainMenu
{
	class StartGameMenu : StackPanel
	{
		private readonly PlanetController controller;

		/// <summary>
		/// Index into the locked-unlock list where the next page starts; it wraps back to zero
		/// after the last page.
		/// </summary>
		private int achievementsShown;
		private StackPanel achievementPanel;
		private Button startTheGame;
		private ContentManager contentManager;
		private StackPanel gameModeSettingsPanel;

		/// <summary>
		/// Forwards subscriptions straight to the start button's Click, so handlers see the button
		/// as sender.
		/// </summary>
		public event EventHandler<EventArgs> StartClicked
		{
			add { this.startTheGame.Click += value; }
			remove { this.startTheGame.Click -= value; }
		}
		
		public event EventHandler<EventArgs> ReturnClicked;

		/// <summary>
		/// Raises ReturnClicked with empty args, and only when a handler is attached.
		/// </summary>
		protected virtual void OnReturnClicked()
		{
			if (this.ReturnClicked != null)
				this.ReturnClicked(this, EventArgs.Empty);
		}

		public StartGameMenu(PlanetController controller)
		{
            this.controller = controller;
			this.Style = "Menu";
			this.Width = 1000;
			this.RenderTransformOrigin = new Vector2(0.5f, 0.5f);

			// Ties visibility to opacity, so a fade to zero also hides the panel and any positive
			// opacity shows it.
			this.Properties.Get<float>(UIControl.OpacityPropertyMeta).Changed += (s, e) => { this.IsVisible = e.CoercedValue > 0; };
		}

		/// <summary>
		/// Adds one 48x48 icon to the settings row. It relies on contentManager and
		/// gameModeSettingsPanel, which are both set in OnLoad.
		/// </summary>
		private void AddGameSettingsImage(bool enabled, string textureName, string tooltip)
		{
			if (!enabled)
				return;

			Image image = new Image
				{
					Texture = this.contentManager.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(textureName),
					ToolTip = tooltip,
					Width = 48,
					Height = 48,
					Margin = new Vector4(5, 0, 5, 0),
				};

			this.gameModeSettingsPanel.VisualChildren.Add(image);
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			this.contentManager = this.Environment.Services.GetService<ContentManager>();

			// The -68 top margin lifts this icon row above the panel's own top edge; its height
			// matches the icon size.
			this.gameModeSettingsPanel = new StackPanel
			{
				Orientation = QuaviBex.UI.Orientation.Horizontal,
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Right,
				Margin = new Vector4(0, -68, 0, 20),
				Height = 48
			};

			this.VisualChildren.Add(this.gameModeSettingsPanel);

			// Tiny planets get no icon. Other sizes load a texture whose name ends in the
			// lower-cased enum name.
			this.AddGameSettingsImage((this.controller.Planet.Settings.PlanetSize != PlanetSize.Tiny), string.Format("Textures/Icons/GameplayIcon/gameplayicon_planet{0}", this.controller.Planet.Settings.PlanetSize.ToString().ToLower()), string.Format("{0} planet", this.controller.Planet.Settings.PlanetSize));
			this.AddGameSettingsImage(this.controller.Planet.Settings.ExplorerMode, "Textures/Icons/GameplayIcon/gameplayicon_explorermode", "Explorer Mode");
			this.AddGameSettingsImage(this.controller.Planet.Settings.GodMode, "Textures/Icons/GameplayIcon/gameplayicon_godmode", "God Mode");
			this.AddGameSettingsImage(this.controller.Planet.Settings.MaxMode, "Textures/Icons/GameplayIcon/gameplayicon_maxmode", "Max Mode");
			this.AddGameSettingsImage(this.controller.Planet.Settings.NoPause, "Textures/Icons/GameplayIcon/gameplayicon_npausemode", "Pause Mode");
			this.AddGameSettingsImage(this.controller.Planet.Settings.RandomStart, "Textures/Icons/GameplayIcon/gameplayicon_randomstartmode", "Random Start");
			this.AddGameSettingsImage(this.controller.Planet.Settings.SpeedMode, "Textures/Icons/GameplayIcon/gameplayicon_speedmode", "Speed Mode");
			this.AddGameSettingsImage(this.controller.Planet.Settings.TitanMode, "Textures/Icons/GameplayIcon/gameplayicon_titamode", "Titan Mode");

			var description = new RichTextBlock
			{
				Font = "Button",
				HorizontalAlignment = HorizontalAlignment.Center,
				Text = L.Get(LK.MM_FeatureUnlocks),
				Margin = new Vector4(30, 0, 30, 0),
				WrapText = true
			};

			this.VisualChildren.Add(description);

			// Only these settings count toward the requirement notice; NoPause, TitanMode and
			// non-Large sizes other than Tiny do not.
			bool anySettingsEnabled = this.controller.Planet.Settings.GodMode ||
				this.controller.Planet.Settings.MaxMode ||
				this.controller.Planet.Settings.SpeedMode ||
				this.controller.Planet.Settings.RandomStart ||
				this.controller.Planet.Settings.ExplorerMode ||
				this.controller.Planet.Settings.PlanetSize == PlanetSize.Large;

			var penalties = new StringBuilder();

			// The notices form tiers. While any enabled level-1-to-3 unlock is still locked, the
			// generic requirement and non-ace warning apply. When only level-4 ones remain, the
			// ace versions apply. When none remain, the ace-achievement text is shown.
			if (UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level < 4 && !u.IsUnlocked && u.Enabled) > 0 && anySettingsEnabled)
			{
				penalties.Append(string.Format(L.Get(LK.MM_GameRequirementsGeneric) + "\\n", (int)this.controller.Planet.TimeLimit.TotalMinutes));
			}

			if (UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level < 4 && !u.IsUnlocked && u.Enabled) == 0 &&
				UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level == 4 && !u.IsUnlocked && u.Enabled) > 0 && anySettingsEnabled)
			{
				penalties.Append(string.Format(L.Get(LK.MM_GameRequirementsAce) + "\\n", (int)this.controller.Planet.TimeLimit.TotalMinutes));
			}

			if (UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level < 4 && !u.IsUnlocked && u.Enabled) > 0)
			{
				penalties.Append(L.Get(LK.MM_NonAceWarning));
				penalties.Append("\\n");
			}
			else
			{
				if (UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level < 4 && !u.IsUnlocked && u.Enabled) == 0 &&
					UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level == 4 && !u.IsUnlocked && u.Enabled) > 0)
				{
					penalties.Append(L.Get(LK.MM_AceWarning));
					penalties.Append("\\n");
				}
				else
				{
					penalties.Append(L.Get(LK.MM_AceAchievement));
					penalties.Append("\\n");
				}
			}

			var levelDescription = new RichTextBlock
			{
				Font = "ButtonSmall",
				HorizontalAlignment = HorizontalAlignment.Center,
				Text = string.Format(L.Get(LK.MM_LevelProgression, UnlockManager.Instance.EndGameUnlocks.Count(e => e.IsUnlocked && e.Level <= 3), UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level <= 3))),
				Margin = new Vector4(30, 0, 30, 0),
				WrapText = true,
				Foreground = new Color(241, 213, 85)
			};

			this.VisualChildren.Add(levelDescription);

			// The XP still needed is the next-level threshold minus the number of unlocked
			// unlocks. For example, a threshold of 20 with 14 unlocked shows 6.
			if (LevelProgression.CanLevel(UnlockManager.Instance.Level))
				penalties.Append(string.Format(L.Get(LK.MM_NextLevelXp, LevelProgression.NeededForNextLevel(UnlockManager.Instance.Level) - UnlockManager.Instance.UnlockedUnlocks.Length)));

			if (this.GetLockedUnlocks().Any())
				penalties.Append(" " + L.Get(LK.MM_LockedAchievementsInfo));

			var penaltyDescription = new RichTextBlock
			{
				Font = "ButtonSmall",
				HorizontalAlignment = HorizontalAlignment.Center,
				Text = penalties.ToString(),
				Margin = new Vector4(30, 0, 30, 20),
				TextAlignment = TextAlignment.Center,
				WrapText = true
			};

			this.VisualChildren.Add(penaltyDescription);

			var awBox = new ContentControl
			{
				Style = "AchievementBox",
				ContentStyle = "UIControl",
				HorizontalAlignment = HorizontalAlignment.Stretch,
			};

			this.achievementPanel = new StackPanel
			{
				Orientation = QuaviBex.UI.Orientation.Vertical,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				Margin = new Vector4(0, 0, 0, 10),
				MinHeight = 426
			};

			// Take is deferred, so the AdvertisedUnlocks assignment below enumerates the query
			// again against the same unlock state.
			var maxToAdd = this.GetLockedUnlocks().Take(3);
			foreach (var item in maxToAdd)
			{
				this.achievementPanel.VisualChildren.Add(new AchievementControl(item));
				this.achievementsShown++;
			}

			awBox.Content = this.achievementPanel;
			this.VisualChildren.Add(awBox);

			var buttonPanel = new StackPanel
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Bottom
			};

			var moreAchievements = new Button
			{
				Style = "Button",
				Height = 30,
				Padding = new Vector4(1, 1, 1, 1),
				Content = new TextBlock(L.Get(LK.MM_MoreAchievements))
				{
					Font = "ButtonSmall",
					WrapText = true
				}
			};
			moreAchievements.Click += this.OnMoreAchievementsClicked;

			// More pages exist only when there are more than the three locked unlocks already
			// shown.
			moreAchievements.IsEnabled = this.GetLockedUnlocks().Count() > 3;
			buttonPanel.VisualChildren.Add(moreAchievements);
			
			// With nothing locked, the first message appears when no enabled unlock up to level 4
			// remains locked. The second appears when level-4 ones remain and the time limit is
			// anything other than 60 minutes.
			if (!this.GetLockedUnlocks().Any() && UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level <= 4 && !u.IsUnlocked && u.Enabled) == 0)
			{
				this.achievementPanel.VisualChildren.Add(new RichTextBlock
				{
					WrapText = true,
					TextAlignment = TextAlignment.Center,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Top,
					Margin = new Vector4(20,5,20,0),
					Font = "Button",
					Text = L.Get(LK.MM_AllAchievementsUnlockedInfo)
				});
			} else if (!this.GetLockedUnlocks().Any() && UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level == 4 && !u.IsUnlocked && u.Enabled) > 0 && (int)controller.Planet.TimeLimit.TotalMinutes != 60)
			{
				this.achievementPanel.VisualChildren.Add(new RichTextBlock
				{
					WrapText = true,
					TextAlignment = TextAlignment.Center,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Top,
					Margin = new Vector4(20, 5, 20, 0),
                    Font = "Button",
                    Text = L.Get(LK.MM_AceAchievementMissable)
				});
			}

			this.controller.Planet.AdvertisedUnlocks = maxToAdd.Select(u => u.Name).ToArray();

			this.startTheGame = new Button
			{
				Style = "Button",
				Content = new TextBlock(L.Get(LK.MM_StartGameBtn))
			};

			buttonPanel.VisualChildren.Add(this.startTheGame);
			this.VisualChildren.Add(buttonPanel);
		}

		/// <summary>
		/// Replaces the list with the next page of up to three. With 7 locked unlocks and 3 shown,
		/// max is 6 and items 3 to 5 are added. The next click adds only item 6, making the count
		/// 7, which the modulo turns back to 0.
		/// </summary>
		private void OnMoreAchievementsClicked(object sender, EventArgs e)
		{
			var lockedList = this.GetLockedUnlocks().ToArray();
			this.achievementPanel.VisualChildren.Clear();

			int max = Math.Min(this.achievementsShown + 3, lockedList.Length);
			int old = this.achievementsShown;
			for (int i = this.achievementsShown; i < max; i++)
			{
				this.achievementPanel.VisualChildren.Add(new AchievementControl(lockedList[this.achievementsShown]));
				this.achievementsShown++;
			}

			// Advertises exactly the slice added on this click, from old up to max.
			this.controller.Planet.AdvertisedUnlocks = lockedList.Skip(old).Take(max - old).Select(u => u.Name).ToArray();
			
			// wrap around.
			this.achievementsShown %= lockedList.Length;
		}

		/// <summary>
		/// While any enabled lower-level unlock is locked, this returns locked, enabled unlocks at
		/// or below the player's level whose SubLevel is under 100 (or that have no description).
		/// Otherwise it returns only the locked level-4 ones. Both results are ordered by level,
		/// then by SubLevel, with a missing description counting as 0.
		/// </summary>
		private IEnumerable<IUnlockable> GetLockedUnlocks()
		{                         
			if (UnlockManager.Instance.EndGameUnlocks.Count(u => u.Level < 4 && !u.IsUnlocked && u.Enabled) > 0)
				return UnlockManager.Instance.EndGameUnlocks.Where(unlock => !unlock.IsUnlocked && unlock.Enabled && unlock.Level <= UnlockManager.Instance.Level && (unlock.Description == null || unlock.Description.SubLevel < 100)).OrderBy(u => u.Level).ThenBy(u => u.Description == null ? 0 : u.Description.SubLevel);
			else
                return UnlockManager.Instance.EndGameUnlocks.Where(unlock => !unlock.IsUnlocked && unlock.Enabled && unlock.Level == 4).OrderBy(u => u.Level).ThenBy(u => u.Description == null ? 0 : u.Description.SubLevel);
		}

		/// <summary>
		/// Adds no key handling of its own.
		/// </summary>
		protected override bool OnKeyPressed(Microsoft.Xna.Framework.Input.Keys key, bool repetition)
		{
			return base.OnKeyPressed(key, repetition);
		}
	}
}
