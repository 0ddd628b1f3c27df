/*
 * Builds a fixed 1000×600 menu panel with three tabbed icon lists: end-game unlocks, special flora
 * with animals and mines, and civilization challenges. Each list is grouped by unlock level, with
 * a styled separator and rows of up to seven icons per level. OnLoad loads the atlases and visual
 * databases, builds all three panels once, and then only swaps which panel the shared ScrollViewer
 * shows when a tab is clicked. The icons are nested ScaleImage subclasses that read their visual
 * state, and in two cases their tooltip, from the model at run time, so they follow level and lock
 * changes without being rebuilt. Escape raises ReturnClicked, and Ctrl+Shift+F3 resets
 * achievements and resyncs the unlock manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Reus.Localization;
using Reus.Settings.Controller;
using Reus.Settings.Model;
using Reus.Unlock;
using Reus.View;
using Reus.View.Nature;
using Reus.View.Nature.Animals;
using Reus.View.Nature.Mines;
using Reus.View.UI;
using Reus.Controller;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
	/// <summary>
	/// UpdateLevelTooltip writes to currentLevelPanel, which exists only once OnLoad has run.
	/// </summary>
	class UnlockMenu : UIControl
	{
		/// <summary>
		/// Raised both by the return button's click and by the Escape shortcut in OnKeyPressed.
		/// </summary>
		public event EventHandler<EventArgs>					ReturnClicked;

		private ScrollViewer									scrollGameBox;
		private StackPanel										unlocksPanel;
		private StackPanel										sourcesPanel;
		private StackPanel										challengePanel;
		
		/// <summary>
		/// Atlases and databases are filled once in OnLoad and read by the Get…Control builders;
		/// contentManager is also passed to every CreateIcon call.
		/// </summary>
		TextureAtlas											achievementAtlas;
		TextureAtlas											assetAtlas;
		RepresentationFactoryDatabase							floraRepresentationDatabase;
		AnimalVisualDescriptionDatabase							animalRepresentationDatabase;
		MineVisualDescriptionDatabase							mineRepresentationDatabase;
		ChallengeRepresentationSettingsDatabase					challengeRepresentationDatabase;
		ContentManager											contentManager;

		/// <summary>
		/// The tab whose panel is currently in scrollGameBox; OnTabClicked keeps exactly one tab
		/// marked Selected by moving the flag along with this reference.
		/// </summary>
		SelectedButton											selectedButton;

		/// <summary>
		/// Holds the tooltip that reports whether a level-up is possible; refreshed on show and
		/// after the F3 reset.
		/// </summary>
		StackPanel												currentLevelPanel;


		public UnlockMenu()
		{
			Style = "Menu";

			Width = 1000;
			Height = 600;

			RenderTransformOrigin = new Vector2(.5f, .5f);

			// Visibility follows opacity, so a fade to zero hides the control. The tooltip is
			// refreshed only on the hidden-to-shown transition, because the level may have changed
			// while the menu was away.
			Properties.Get<float>(OpacityPropertyMeta).Changed += (s, e) =>
				{
					var visible = e.CoercedValue > 0;
					if(IsVisible == false && visible)
					{
						UpdateLevelTooltip();
					}
					
					IsVisible = e.CoercedValue > 0;
				};
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			contentManager = Environment.Services.GetService<ContentManager>();

			achievementAtlas = contentManager.Load<TextureAtlas>("Textures/Icons/Achievements/Icons");
			floraRepresentationDatabase = contentManager.Load<RepresentationFactoryDatabase>("Settings/View/Flora");
			animalRepresentationDatabase = contentManager.Load<AnimalVisualDescriptionDatabase>("Settings/View/Animals");
			mineRepresentationDatabase = contentManager.Load<MineVisualDescriptionDatabase>("Settings/View/Mines");
			challengeRepresentationDatabase = contentManager.Load<ChallengeRepresentationSettingsDatabase>("Settings/View/ChallengesI18n");
			assetAtlas = contentManager.Load<TextureAtlas>("Textures/Assets/Assets");

			var label = new TextBlock(L.Get(LK.MainMenu_Unlocks))
							{
								Font = "Button",
								HorizontalAlignment = HorizontalAlignment.Center,
								VerticalAlignment = VerticalAlignment.Top,
								Margin = new Vector4(0,0,0,0),
							};

			Children.Add(label);

			var returnButton =	new Button
								{
									Content = new TextBlock(L.Get(LK.MainMenu_Return)),
									HorizontalAlignment = HorizontalAlignment.Left,
									VerticalAlignment = VerticalAlignment.Bottom,
									Style = "SmallButton"
								};
			// Forwards the button as sender; handlers see the button, not this menu.
			returnButton.Click += (s, e) => ReturnClicked(s, e);
			returnButton.PressedEvent = "UI/MainMenu_Return";
			Children.Add(returnButton);

			scrollGameBox = new ScrollViewer
								{
									Style = "UnlockBox",
									ClipContent = true,
									ContentStyle = "UIControl",
									VerticalScrollBarVisibility = ScrollBarVisibility.Hidden
								};

			this.unlocksPanel = new StackPanel
								{
									Orientation = Orientation.Vertical,
									HorizontalAlignment = HorizontalAlignment.Stretch,
									Padding = new Vector4(10, 0, 10, 10),
								};

			// unlocks
			foreach(var grouping in Singleton<UnlockManager>.Instance.EndGameUnlocks.GroupBy(l => l.Level).OrderBy(g => g.Key))
			{
				// The style name carries the level number, e.g. level 2 gives
				// "UnlockLevelSeperator2", so each level can have its own separator art.
				var seperator = new UIControl();
				seperator.Style = string.Format("UnlockLevelSeperator{0}", grouping.Key);
				seperator.Margin = new Vector4(0, 10, 0, 0);

				unlocksPanel.VisualChildren.Add(seperator);

				var rowPanel = new FlowLayoutControl();
				rowPanel.MaxPerRow = 7;
				rowPanel.RowSpacing = 0f;
				rowPanel.Padding = new Vector4(41, 0, 91, 0);
				// Level 0 and below sit 10px below the separator; higher levels get a negative top
				// margin that pulls the row up into the separator's space.
				rowPanel.Margin = new Vector4(0, grouping.Key <= 0 ? 10 : -23, 0,0);

				// Casting SubLevel to object lets unlocks with no Description use a null key,
				// which the default comparer sorts before every non-null key.
				foreach(var unlock in grouping.OrderBy(k => k.Description == null ? null : (object)k.Description.SubLevel))
				{
					rowPanel.Children.Add(GetUnlockControl(unlock));
				}

				unlocksPanel.VisualChildren.Add(rowPanel);
			}

			this.sourcesPanel = new StackPanel
								{
									Orientation = Orientation.Vertical,
									HorizontalAlignment = HorizontalAlignment.Stretch,
									Padding = new Vector4(10, 0, 10, 10),
								};

			// sources
			var sources = ModelSettings.Instance.FloraDefinitions.Definitions.Where(f => f.IsSpecial).Cast<NatureAssetDefinition>().Concat(ModelSettings.Instance.AnimalDefinitions.Definitions).Concat(ModelSettings.Instance.MineDefinitions);
			foreach(var grouping in sources.GroupBy(a => a.UnlockLevel).OrderBy(g => g.Key))
			{
				// Sources with a negative UnlockLevel are never shown.
				if(grouping.Key < 0)
				{
					continue;
				}

				var seperator = new UIControl();
				seperator.Style = string.Format("UnlockLevelSeperator{0}", grouping.Key);
				seperator.Margin = new Vector4(0, 10, 0, 0);

				sourcesPanel.VisualChildren.Add(seperator);

				var rowPanel = new FlowLayoutControl();
				rowPanel.MaxPerRow = 7;
				rowPanel.RowSpacing = 0f;
				rowPanel.Padding = new Vector4(41, 0, 25, 0);
				rowPanel.Margin = new Vector4(0, grouping.Key <= 0 ? 10 : -23, 0,0);

				// Within a level, icons are ordered by patch, then by asset type, then by name.
				var items = grouping.OrderBy(a => RetrieveOrdering.RetrievePatchOrdering(a)).ThenBy(a => RetrieveOrdering.RetrieveTypeOrdering(a)).ThenBy(a => a.Name);
				foreach(var item in items)
				{
					// A missing database entry (KeyNotFoundException from a visual database
					// indexer) or missing content skips only that icon. The row is still added
					// even if every item in it failed.
					try
					{
						rowPanel.Children.Add(GetSourceControl(item));
					}
					catch(KeyNotFoundException)
					{
						continue;
					}
					catch(ContentLoadException)
					{
						continue;
					}
				}

				sourcesPanel.VisualChildren.Add(rowPanel);
			}

			this.challengePanel = new StackPanel
								{
									Orientation = Orientation.Vertical,
									HorizontalAlignment = HorizontalAlignment.Stretch,
									Padding = new Vector4(10, 0, 10, 10),
								};

			// challenges
			foreach(var grouping in ModelSettings.Instance.ChallengeDefinitions.Where(d => d.VisualUnlockLevel > -1).GroupBy(d => d.VisualUnlockLevel).OrderBy(g => g.Key))
			{
				// Together with the filter above, only challenge levels of 1 or more get a
				// section, which is why the row margin below is always -23.
				if(grouping.Key < 1)
				{
					continue;
				}

				var seperator = new UIControl();
				seperator.Style = string.Format("UnlockLevelSeperator{0}", grouping.Key);
				seperator.Margin = new Vector4(0, 10, 0, 0);

				challengePanel.VisualChildren.Add(seperator);

				var rowPanel = new FlowLayoutControl();
				rowPanel.MaxPerRow = 7;
				rowPanel.RowSpacing = 0f;
				rowPanel.Padding = new Vector4(41, 0, 25, 0);
				// Every challenge level here is 1 or more, so the negative margin always applies.
				rowPanel.Margin = new Vector4(0, -23, 0,0);

				var items = grouping.OrderBy(a => a.Name);
				foreach(var item in items)
				{
					try
					{
						rowPanel.Children.Add(GetChallengeControl(item));
					}
					catch(KeyNotFoundException)
					{
						continue;
					}
					catch(ContentLoadException)
					{
						continue;
					}
				}

				challengePanel.VisualChildren.Add(rowPanel);
			}
			
			// tabs
			var unlocksButton = new SelectedButton()
								{
									Style = "UnlockTab",
									HorizontalAlignment = HorizontalAlignment.Center,
									Margin = new Vector4(0, 65, 400, 0),
									Tag = unlocksPanel,
									ContentStyle = "TextBlock",
									Content = new TextBlock(L.Get(LK.MainMenu_UnlockTabUnlocks)){Font="DefaultBold", HorizontalAlignment=HorizontalAlignment.Center, VerticalAlignment=VerticalAlignment.Center, Foreground=Color.Black},
								};
			unlocksButton.Click += OnTabClicked;
			Children.Add(unlocksButton);

			var sourcesButton = new SelectedButton()
								{
									Style = "UnlockTab",
									HorizontalAlignment = HorizontalAlignment.Center,
									Margin = new Vector4(0, 65, 0, 0),
									Tag = sourcesPanel,
									ContentStyle = "TextBlock",
									Content = new TextBlock(L.Get(LK.MainMenu_UnlockTabSources)){Font="DefaultBold", HorizontalAlignment=HorizontalAlignment.Center, VerticalAlignment=VerticalAlignment.Center, Foreground=Color.Black}
								};
			sourcesButton.Click += OnTabClicked;
			Children.Add(sourcesButton);

			var challengesButton = new SelectedButton()
								{
									Style = "UnlockTab",
									HorizontalAlignment = HorizontalAlignment.Center,
									Margin = new Vector4(400, 65, 0, 0),
									Tag = challengePanel,
									ContentStyle = "TextBlock",
									Content = new TextBlock(L.Get(LK.MainMenu_UnlockTabChallenges)){Font="DefaultBold", HorizontalAlignment=HorizontalAlignment.Center, VerticalAlignment=VerticalAlignment.Center, Foreground=Color.Black}
								};
			challengesButton.Click += OnTabClicked;
			Children.Add(challengesButton);
			
			// content
			scrollGameBox.Content = unlocksPanel;
			unlocksButton.Selected = true;
			selectedButton = unlocksButton;

			// current level display
			currentLevelPanel = new StackPanel
								{
									Orientation = Orientation.Horizontal,
									HorizontalAlignment = HorizontalAlignment.Right,
									VerticalAlignment = VerticalAlignment.Bottom,
								};

			var text = new TextBlock(L.Get(LK.MainMenu_CurrentLevel)) { Font="Button", Foreground = new Color(249,216,159), VerticalAlignment = VerticalAlignment.Center};
			currentLevelPanel.VisualChildren.Add(text);

			// The icon shows the current level purely through its per-level visual state.
			var icon = new UnlockLevelIcon() { Style = "UnlockLevelIcon" };
			currentLevelPanel.VisualChildren.Add(icon);
			// Needs currentLevelPanel assigned above; this first call sets the tooltip before the
			// panel is added.
			UpdateLevelTooltip();

			Children.Add(currentLevelPanel);
			
			Children.Add(scrollGameBox);
		}

		/// <summary>
		/// When a level-up is possible, the tooltip text is localized with the count from
		/// GetLevelupAchievementCount passed as an argument; otherwise a fixed locked message is
		/// used.
		/// </summary>
		private void UpdateLevelTooltip()
		{
			if(Singleton<UnlockManager>.Instance.CanLevel)
			{
				currentLevelPanel.ToolTip = string.Format(L.Get(LK.MainMenu_UnlockLevelTooltipLevelup, Singleton<UnlockManager>.Instance.GetLevelupAchievementCount()));
			}
			else
			{
				currentLevelPanel.ToolTip = L.Get(LK.MainMenu_UnlockLevelTooltipLevelupLocked);
			}
		}

		/// <summary>
		/// Clicking the already active tab does nothing. Otherwise the clicked tab's Tag panel
		/// replaces the scroll content and the Selected flag moves from the old tab to the new one.
		/// </summary>
		void OnTabClicked(object sender, EventArgs e)
		{
			var clickedButton = (SelectedButton)sender;
			if(clickedButton.Selected)
			{
				return;
			}

			scrollGameBox.Content = (UIControl)clickedButton.Tag;

			clickedButton.Selected = true;
			selectedButton.Selected = false;
			selectedButton = clickedButton;
		}

		#region Control building

		/// <summary>
		/// IsEnabled is first set from the global lock and then overwritten by the level
		/// comparison, so the level alone decides it. The challengeRepresentationDatabase indexer
		/// may throw KeyNotFoundException, which OnLoad catches per item.
		/// </summary>
		private UIControl GetChallengeControl(CivChallengeDescription assetDefinition)
		{
			var asset =	new ProjectImage(assetDefinition)
						{
							Style = "Unlock",
							Margin = new Vector4(10),
							IsEnabled = !assetDefinition.IsGloballyLocked,
						};
			asset.IsEnabled = assetDefinition.VisualUnlockLevel <= Singleton<UnlockManager>.Instance.Level;

			var fallback = achievementAtlas.Sprites["unknown"];
			var visualSettings = challengeRepresentationDatabase[assetDefinition.Visual];
			var icon = visualSettings.Icon.CreateIcon(contentManager);
			asset.Texture = icon.Texture;
			asset.SourceRectangle = icon.SourceRectangle;

			// This tooltip is replaced at the end of the method, and ProjectImage.OnUpdate
			// rebuilds it again from the challenge.
			asset.ToolTip = string.Format("[Bold:{0}]", L.Get(LHelper.Parse(assetDefinition.Display)));
			var text = string.Empty;
			if(assetDefinition.IsGloballyLocked)
			{
				text = string.IsNullOrWhiteSpace(assetDefinition.LockedText) ? string.Empty : assetDefinition.LockedText;
			}
			else
			{
				text = string.IsNullOrWhiteSpace(assetDefinition.UnlockedText) ? string.Empty : assetDefinition.UnlockedText;
			}
			// The verbatim @"\n\n" yields literal backslash-n pairs, the same sequence that
			// "\\n\\n" produces in GetUnlockControl. The tooltip markup therefore receives them as
			// text, not as real newlines.
			asset.ToolTip = string.Format("[Bold:{0}]", assetDefinition.DisplayName) + (string.IsNullOrEmpty(text) ? string.Empty : (@"\n\n" + text));

			return asset;
		}

		private UIControl GetUnlockControl(IUnlockable unlock)
		{
			var asset =	new MouseOverImage(unlock)
						{
							Style = "Unlock",
							Margin = new Vector4(10),
						};

			TextureAtlasSprite sprite = null;
			// The null check on Description must come first because of short-circuiting. A missing
			// description, a blank icon name or an atlas miss all fall back to the "unknown"
			// sprite.
			if(unlock.Description == null || string.IsNullOrWhiteSpace(unlock.Description.Icon) || !achievementAtlas.Sprites.TryGet(unlock.Description.Icon, out sprite))
			{
				sprite = achievementAtlas.Sprites["unknown"];
			}
			asset.Texture = sprite.Texture;
			asset.SourceRectangle = sprite.SourceRectangle;
			if(unlock.Description != null)
			{
				// A null DisplayName falls back to the raw Name without localization; the
				// description is always localized.
				asset.ToolTip = string.Format("[Bold:{0}]\\n\\n{1}", unlock.Description.DisplayName == null ? unlock.Description.Name : L.Get(LHelper.Parse(unlock.Description.DisplayName)), L.Get(LHelper.Parse(unlock.Description.Description)));
			}
			else
			{
				asset.ToolTip = string.Empty;
			}

			return asset;
		}

		/// <summary>
		/// Picks the icon source by runtime type. The flora database yields a factory directly,
		/// while animals and mines go through their .Icon. Any other definition type keeps the
		/// default Icon.
		/// </summary>
		private UIControl GetSourceControl(NatureAssetDefinition assetDefinition)
		{
			var asset =	new NatureAssetImage(assetDefinition)
						{
							Style = "Unlock",
							Margin = new Vector4(10),
						};

			var icon = new Icon();
			if(assetDefinition is FloraAssetDefinition)
			{
				icon = floraRepresentationDatabase[assetDefinition.VisualName].CreateIcon(contentManager);
			}
			else if(assetDefinition is AnimalDefinition)
			{
				icon = animalRepresentationDatabase[assetDefinition.VisualName].Icon.CreateIcon(contentManager);
			}
			else if(assetDefinition is MineDefinition)
			{
				icon = mineRepresentationDatabase[assetDefinition.VisualName].Icon.CreateIcon(contentManager);
			}
			asset.Texture = icon.Texture;
			asset.SourceRectangle = icon.SourceRectangle;

			var text = string.Empty;
			if(assetDefinition.IsGloballyLocked)
			{
				text = string.IsNullOrWhiteSpace(assetDefinition.LockedText) ? string.Empty : assetDefinition.LockedText;
			}
			else
			{
				text = string.IsNullOrWhiteSpace(assetDefinition.UnlockedText) ? string.Empty : assetDefinition.UnlockedText;
			}
			// Unlike GetChallengeControl, the locked or unlocked text here is localized.
			// NatureAssetImage.OnUpdate rebuilds the same tooltip later.
			asset.ToolTip = string.Format("[Bold:{0}]", L.Get(LHelper.Parse(assetDefinition.DisplayName))) + (string.IsNullOrEmpty(text) ? string.Empty : (@"\n\n" + L.Get(LHelper.Parse(text))));

			return asset;
		}

		#endregion

		/// <summary>
		/// Both shortcuts act only when this menu is active, visible, enabled and the press is not
		/// a key repeat. Any other key goes to the base handler.
		/// </summary>
		protected override bool OnKeyPressed(Keys key, bool repetition)
		{
			// returning to previous menu
			if(this.IsVirtualActive() && ActualIsVisible && ActualIsEnabled && key == Keys.Escape && !repetition)
			{
				// Copying the event to a local means the null check and the call see the same
				// handler list.
				var returnClicked = ReturnClicked;
				if(returnClicked != null)
				{
					returnClicked(this, EventArgs.Empty);
				}
				
				var audio = Environment.Services.GetService<AudioManager>();
				// Plays the same event name that the return button uses as its PressedEvent, so
				// mouse and keyboard exits sound alike.
				audio.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return", 1f);

				return true;
			}

			// reset achievements to the island unlocks
			if(this.IsVirtualActive() && ActualIsVisible && ActualIsEnabled && key == Keys.F3 && !repetition)
			{
				// Only the key itself is passed in, so the modifiers are read from the live
				// keyboard state.
				var kbstate = Microsoft.Xna.Framework.Input.Keyboard.GetState();
				if(kbstate.IsKeyDown(Keys.LeftControl) && kbstate.IsKeyDown(Keys.LeftShift))
				{
					// After clearing all achievements, only the three tutorial ones are set again.
					// SyncFromAchievements must run next so that Level and IsUnlocked reflect the
					// reset; the icons read those values live.
					Application.Instance.Achievements.Reset();
					Application.Instance.Achievements[Achievements.Tutorial_1].IsSet = true;
					Application.Instance.Achievements[Achievements.Tutorial_2].IsSet = true;
					Application.Instance.Achievements[Achievements.Tutorial_3].IsSet = true;
					Singleton<UnlockManager>.Instance.SyncFromAchievements();
					UpdateLevelTooltip();
				}

				// F3 is consumed even without Ctrl+Shift, so it never reaches the base handler.
				return true;
			}

			return base.OnKeyPressed(key, repetition);
		}

		/// <summary>
		/// Visual state compares the challenge's VisualUnlockLevel to the manager's Level. For
		/// example, a level 3 challenge with Level 2 gives "Disabled", or "MouseOver-Disabled"
		/// while hovered.
		/// </summary>
		class ProjectImage : ScaleImage
		{
			public override string VisualState
			{
				get
				{
					if(IsMouseOver)
					{
						if(Challenge.VisualUnlockLevel > Singleton<UnlockManager>.Instance.Level)
						{
							return "MouseOver-Disabled";
						}
						return "MouseOver";
					}

					if(Challenge.VisualUnlockLevel > Singleton<UnlockManager>.Instance.Level)
					{
						return "Disabled";
					}
					return "Default";
				}
			}

			/// <summary>
			/// The tooltip is rebuilt on each update, so it tracks changes to the challenge's lock
			/// flag and texts.
			/// </summary>
			protected override void OnUpdate(GameTime gameTime)
			{
				var text = string.Empty;
				if(Challenge.IsGloballyLocked)
				{
					text = string.IsNullOrWhiteSpace(Challenge.LockedText) ? string.Empty : Challenge.LockedText;
				}
				else
				{
					text = string.IsNullOrWhiteSpace(Challenge.UnlockedText) ? string.Empty : Challenge.UnlockedText;
				}
				ToolTip = string.Format("[Bold:{0}]", L.Get(LHelper.Parse(Challenge.Display))) + (string.IsNullOrEmpty(text) ? string.Empty : (@"\n\n" + L.Get(LHelper.Parse(text))));
			}

			public CivChallengeDescription Challenge
			{
				get;
				private set;
			}

			/// <summary>
			/// Creates the image for the given challenge.
			/// </summary>
			/// <param name="challenge">The challenge this object represents.</param>
			public ProjectImage(CivChallengeDescription challenge)
			{
				this.Challenge = challenge;
			}
		}

		/// <summary>
		/// Visual state comes from IUnlockable.IsUnlocked, read on every query, so it changes as
		/// soon as the unlock does.
		/// </summary>
		class MouseOverImage : ScaleImage
		{
			public override string VisualState
			{
				get
				{
					if(IsMouseOver)
					{
						if(!Unlockable.IsUnlocked)
						{
							return "MouseOver-Disabled";
						}
						return "MouseOver";
					}

					if(!Unlockable.IsUnlocked)
					{
						return "Disabled";
					}
					return "Default";
				}
			}

			public IUnlockable Unlockable
			{
				get;
				private set;
			}

			/// <summary>
			/// Creates the image for the given unlockable.
			/// </summary>
			/// <param name="unlockable">The model unlockable object this object represents.</param>
			public MouseOverImage(IUnlockable unlockable)
			{
				this.Unlockable = unlockable;
			}
		}

		/// <summary>
		/// Unlike ProjectImage, the state depends only on IsGloballyLocked, not on the current
		/// level.
		/// </summary>
		class NatureAssetImage : ScaleImage
		{
			public override string VisualState
			{
				get
				{
					if(IsMouseOver)
					{
						if(Definition.IsGloballyLocked)
						{
							return "MouseOver-Disabled";
						}
						return "MouseOver";
					}

					if(Definition.IsGloballyLocked)
					{
						return "Disabled";
					}
					return "Default";
				}
			}

			/// <summary>
			/// Rebuilds the tooltip on each update with the localized locked or unlocked text,
			/// matching what GetSourceControl set initially.
			/// </summary>
			protected override void OnUpdate(GameTime gameTime)
			{
				var text = string.Empty;
				if(Definition.IsGloballyLocked)
				{
					text = string.IsNullOrWhiteSpace(Definition.LockedText) ? string.Empty : Definition.LockedText;
				}
				else
				{
					text = string.IsNullOrWhiteSpace(Definition.UnlockedText) ? string.Empty : Definition.UnlockedText;
				}
				ToolTip = string.Format("[Bold:{0}]", L.Get(LHelper.Parse(Definition.DisplayName))) + (string.IsNullOrEmpty(text) ? string.Empty : (@"\n\n" + L.Get(LHelper.Parse(text))));
			}

			public NatureAssetDefinition Definition
			{
				get;
				private set;
			}

			/// <summary>
			/// Creates the image for the given nature asset.
			/// </summary>
			/// <param name="def">The nature asset definition this object represents.</param>
			public NatureAssetImage(NatureAssetDefinition def)
			{
				this.Definition = def;
			}
		}

		/// <summary>
		/// Appends "-Selected" to whatever state the base Button reports, so the style needs a
		/// selected variant for each base state.
		/// </summary>
		class SelectedButton : Button
		{
			public override string VisualState
			{
				get { return base.VisualState + (Selected ? "-Selected" : string.Empty); }
			}

			public bool Selected { get; set; }
		}

		class UnlockLevelIcon : UIControl
		{
			public override string VisualState
			{
				// The visual state is the level as an invariant-culture string, e.g. level 4 gives
				// "4", so the style picks a look per level regardless of locale digits.
				get { return Singleton<UnlockManager>.Instance.Level.ToString(CultureInfo.InvariantCulture); }
			}
		}
	}
}
