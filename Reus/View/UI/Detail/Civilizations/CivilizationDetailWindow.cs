/*
 * Builds a detail window for one civilization model and keeps it in step with that model. OnLoad
 * creates every child control and fills each one once. It then subscribes handlers to the model's
 * per-property change events, and each handler refreshes only the controls tied to its property.
 * OnUnload removes each of those subscriptions, and the model's Destroyed event destroys the
 * window. The handlers and Update methods write to fields that OnLoad assigns, so they depend on
 * OnLoad having run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Detail.Civilizations
{
	using Reus.View.Common;

	/// <summary>
	/// Implements IRepresentation by exposing the civilization it was built for through the Model
	/// property.
	/// </summary>
	internal class CivilizationDetailWindow : UIControl, IRepresentation<Model.Civilizations.Civilization>
	{
		/// <summary>
		/// Set once in the constructor; Model returns this same instance, so civ and Model are used
		/// interchangeably below.
		/// </summary>
		private readonly Model.Civilizations.Civilization	civ;
		private ProgressBar								healthBar;
		private ScaleImage									portrait;
		private TextBlock									healthBarText;
		private Dictionary<string, string>	tooltips;

		#region Layout Controls
		/// <summary>
		/// Holds ten segment controls whose styles UpdateIrrisposibilityBar switches between normal
		/// and evil.
		/// </summary>
		private StackPanel greedPanel;
		private TextBlock aweText;
		private TextBlock armyStrengthText;
		private ProgressBar armyTrainingProgress;
		private TextBlock cityStrengthText;
		private FlowLayoutControl warMarkLayout;
		/// <summary>
		/// Shown in place of warMarkLayout while the civilization has no war marks;
		/// AddRemoveWarMarks keeps the two visibilities opposite.
		/// </summary>
		private TextBlock emptyWarMarkLayout;
		private GreedIndicatorControl giantHuntingIndicator;
		private GreedIndicatorControl warIndicator;
		private GreedIndicatorControl dangerIndicator;
		private ContentControl armyStrengthControl;
		private TextBlock dangerText;
		#endregion

		public Model.Civilizations.Civilization Model
		{
			get { return civ; }
		}

		/// <summary>
		/// Only stores the model and style here; no child controls exist until OnLoad runs.
		/// </summary>
		public CivilizationDetailWindow(Model.Civilizations.Civilization civ)
		{
			this.civ	= civ;
			Style       = "DetailWindow";
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			// The content manager comes from the service container and is used only to load the
			// portrait atlas.
			var content = Environment.Services.GetService<ContentManager>();

			TextureAtlas icons = content.Load<TextureAtlas>("Textures/Icons/Portraits/Icons");
				

			// The drop-down holds the overlay box with the detailed stats, while the health bar,
			// portrait and name label are added directly to this window.
			UIControl dropDown = new UIControl(){ Style = "DetailWindow.DropDown" };
			Children.Add(dropDown);

			healthBar = new ProgressBar
			{
				Style           = "DetailWindow.HP.Green",
				Maximum			= Model.MaxHP,
				Value           = Model.HP
			};
			healthBarText = new TextBlock(BuildHealthBarText())
			{
				Style			= "DetailWindow.HP.Text"
			};
			healthBar.Children.Add(healthBarText);
			// Subscribed only after healthBar and healthBarText exist, because both handlers write
			// to them.
			Model.PropertyChanged[CivilizationProperties.HP]	+= OnHPChanged;
            Model.PropertyChanged[CivilizationProperties.MaxHP] += OnMaxHPChanged;
            Children.Add(healthBar);

            portrait = new ScaleImage
            {
                Style = "DetailWindow.Portrait"
            };

            // Picks one of four portraits from the seed, so the same seed always gives the same
            // image; for example a seed of -7 gives 7 % 4 + 1 = 4, selecting "Prosperity_4".
            var region	= icons.Sprites[string.Format("City_portraits/Prosperity_{0}", Math.Abs(civ.RandomSeed) % 4 + 1)];
            portrait.Texture = region.Texture;
            portrait.SourceRectangle = region.SourceRectangle;
			portrait.Padding	= new Vector4(12f);

			portrait.AllowMagnification = true;
            Children.Add(portrait);

			var labelHolder = new ContentControl
			{
				Content = new RichTextBlock(Model.Name),
				Style	= "DetailWindow.Civ.LabelHolder"
			};
			Children.Add(labelHolder);

			var overlayBox = new StackPanel
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				Style				= "DetailWindow.Box.Overlay"
			};

			dropDown.Children.Add(overlayBox);
			overlayBox.VisualChildren.Add(new CivResourcesControl(civ));

			var synergyHeader = new ContentControl
			{
				Style		= "DetailWindow.BoxHeader.Synergy",
				Content		= new TextBlock(L.Get(LK.UI_CIV_MOOD_LABEL)),
				Margin		= new Vector4(0, 0, 4, 0)
			};

			overlayBox.VisualChildren.Add(synergyHeader);

			greedPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, ToolTip = L.Get(LK.UI_CIV_MOOD_TOOLTIP) };
			// This is the "Irrisposibility" / "Greed" Bar
			for (int i = 0; i < 10; i++)
			{
				greedPanel.VisualChildren.Add(new UIControl() { Margin = new Vector4(1, 4, 1, 6)});	// This creates 10 segments
			}
			// Must run after the segments are added; later refreshes come from
			// OnIrrisponsibilityChanged.
			UpdateIrrisposibilityBar();
			overlayBox.VisualChildren.Add(greedPanel);
			overlayBox.VisualChildren.Add(new UIControl { Style = "DetailWindow.Schijtlijn" });

			// Awe Rating
			var aweRatingControl = new ContentControl()
			{
				ToolTip = L.Get(LK.UI_CIV_AWE_TOOLTIP),
				Content = aweText = new TextBlock(BuildAweString())
				{
					HorizontalAlignment	= HorizontalAlignment.Center,
					VerticalAlignment	= VerticalAlignment.Center,
					Font				= "Game"
				},
				ContentStyle = "TextBlock",
				Style = "DetailWindow.Civ.Awe"
			};
			overlayBox.VisualChildren.Add(aweRatingControl);

			var defenseControl = new StackPanel
			{
				Orientation		=	Orientation.Horizontal,
				Margin			=	new Vector4(0, 0, 0, 3)
			};

			armyStrengthControl = new ContentControl
			{
				Content				= new UIControl
				{
					HorizontalAlignment	= HorizontalAlignment.Stretch,
					VerticalAlignment	= VerticalAlignment.Stretch
				},
				Style				= "DetailWindow.Civ.ArmyStrength"
			};

			// Shows only the fractional part of Army as training progress toward the next whole
			// unit; for example Army 3.4 gives Value 0.4 out of Maximum 1. It is visible only
			// while Army is below MaxArmy.
			armyTrainingProgress = new ProgressBar()
			{
				HorizontalAlignment	= HorizontalAlignment.Stretch,
				VerticalAlignment	= VerticalAlignment.Stretch,
				Maximum				= 1f,
				Value				= civ.Army % 1f,
				Style				= "DetailWindow.Civ.ArmyTraining",
				IsVisible			= civ.Army < civ.MaxArmy
			};
			armyStrengthControl.Content.Children.Add(armyTrainingProgress);

			armyStrengthText = new TextBlock
			{
				HorizontalAlignment	= HorizontalAlignment.Center,
				VerticalAlignment	= VerticalAlignment.Center,
				Font				= "Game",
				Text				= ((int)civ.Army).ToString(CultureInfo.InvariantCulture)
			};
			armyStrengthControl.Content.Children.Add(armyStrengthText);

			defenseControl.Children.Add(armyStrengthControl);

			var cityStrengthControl = new ContentControl
			{
				Content = cityStrengthText = new TextBlock(),
				ContentStyle = "TextBlock",
				Style = "DetailWindow.Civ.Defenses",
				Margin = new Vector4(20, 0, 0, 0),
				ToolTip = L.Get(LK.UI_CIV_CITY_STRENGTH_TOOLTIP)
			};
			cityStrengthText.HorizontalAlignment = HorizontalAlignment.Center;
			cityStrengthText.VerticalAlignment = VerticalAlignment.Center;
			cityStrengthText.Font = "Game";
			defenseControl.Children.Add(cityStrengthControl);			
			// Both texts are filled now because they have no value yet; afterwards they change
			// only through OnCityStrengthChanged and OnArmyChanged.
			SetDefensesText();
			SetArmyText();

			overlayBox.VisualChildren.Add(defenseControl);
			overlayBox.VisualChildren.Add(new UIControl() { Style = "DetailWindow.Schijtlijn" });

			// THIS IS THE WAR MARK LAYOUT
			warMarkLayout = new FlowLayoutControl()
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				ToolTip = L.Get(LK.UI_CIV_WARMARKS),
				RowSpacing = 0,
				MaxPerRow = 100,
				Margin = new Vector4(0, 0, 0, 1)
			};
			overlayBox.VisualChildren.Add(warMarkLayout);
			emptyWarMarkLayout =new TextBlock(L.Get(LK.UI_CIV_WARMARKS_EMPTY))
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				Font = "Game", 
				ToolTip = L.Get(LK.UI_CIV_WARMARKS_EMPTY),
				Margin = new Vector4(0, 3, 0, 5)
			};
			overlayBox.VisualChildren.Add(emptyWarMarkLayout);
			// Creates the initial mark controls and sets which of the mark layout and the
			// empty-text block is visible.
			AddRemoveWarMarks();

			// War Mark Control Schijt strip
			overlayBox.VisualChildren.Add(new UIControl() { Style = "DetailWindow.Schijtlijn" });

			// 3 big indicators
			var thePanel = new UIControl { HorizontalAlignment = HorizontalAlignment.Stretch, Padding = new Vector4(20, 0, 20, 0) };
			overlayBox.VisualChildren.Add(thePanel);
			// Danger Indicator
			dangerIndicator = new GreedIndicatorControl
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				Style = "DetailWindow.Civ.DangerGreedIndicator"
			};
			thePanel.Children.Add(dangerIndicator);
			// Each indicator is updated right after it is created, because its Update method sets
			// State and ToolTip on the field just assigned.
			UpdateDangerState();
			// War Indicator
			warIndicator = new GreedIndicatorControl
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				Style = "DetailWindow.Civ.WarGreedIndicator"
			};
			thePanel.Children.Add(warIndicator);
			UpdateWarState();
			// Giant Hunting Indicator
			giantHuntingIndicator = new GreedIndicatorControl
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				Style = "DetailWindow.Civ.GiantHuntingGreedIndicator"
			};
			thePanel.Children.Add(giantHuntingIndicator);
			UpdateGiantHuntingState();

			// Danger header
			var dangerHeaderControl = new ContentControl
			{
				Style = "DetailWindow.BoxHeader.Synergy",
				Content = new TextBlock(L.Get(LK.UI_CIV_DANGERTITLE)),
				Margin = new Vector4(0, 0, 4, 0)
			};
			overlayBox.VisualChildren.Add(dangerHeaderControl);

			overlayBox.VisualChildren.Add(new DangerIndicatorControl(civ));
			Model.PropertyChanged[CivilizationProperties.TotalDanger] += OnDangerChanged;
			Model.PropertyChanged[CivilizationProperties.DangerAcceptance] += OnDangerChanged;
			Model.PropertyChanged[CivilizationProperties.DangerPatrollingLevel] += OnDangerChanged;
			Model.PropertyChanged[CivilizationProperties.WarMarks] += OnWarMarksChanged;
			Model.PropertyChanged[CivilizationProperties.StatStrength] += OnCityStrengthChanged;
			Model.PropertyChanged[CivilizationProperties.Army] += OnArmyChanged;
			Model.PropertyChanged[CivilizationProperties.MaxArmy] += OnArmyChanged;
			Model.PropertyChanged[CivilizationProperties.ApathyRR] +=OnAweChanged;
			Model.PropertyChanged[CivilizationProperties.Irrisponsibility] += OnIrrisponsibilityChanged;

			// Lets the window destroy itself when its civilization is destroyed.
			Model.Destroyed +=OnDestroyed;
		}

		private void OnDangerChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			UpdateDangerState();
		}

		/// <summary>
		/// Gives Evil while the civilization is hunting giants. Otherwise it gives Warning once
		/// Irresponsibility exceeds the threshold minus the warning margin; for example, a
		/// threshold of 70 and a margin of 10 make 65 a Warning and 60 Neutral. The tooltip key is
		/// built from the upper-cased state name, such as "UI_CIV_GIANT_HUNTING_WARNING".
		/// </summary>
		private void UpdateGiantHuntingState()
		{
			giantHuntingIndicator.State = civ.IsGiantHunting ? GreedIndicatorControl.GreedState.Evil :
				civ.Irresponsibility > civ.Parameters.GiantHunting.IrresponsibilityThresholdMin - civ.Parameters.GiantHunting.GiantHuntingWarning ? GreedIndicatorControl.GreedState.Warning : GreedIndicatorControl.GreedState.Neutral;
			giantHuntingIndicator.ToolTip = L.Get(LHelper.Parse("UI_CIV_GIANT_HUNTING_" + giantHuntingIndicator.State.ToString().ToUpper()));
		}

		/// <summary>
		/// Any ongoing war gives Evil; otherwise Irresponsibility is compared with the war
		/// threshold minus the war warning margin, as for giant hunting. While at war, the tooltip
		/// lists each opponent's name, joined by the localized separator.
		/// </summary>
		private void UpdateWarState()
		{
			warIndicator.State = civ.Wars.Any() ? GreedIndicatorControl.GreedState.Evil :
				civ.Irresponsibility > civ.Parameters.War.WarApathyThreshold-civ.Parameters.War.WarWarning ? GreedIndicatorControl.GreedState.Warning : GreedIndicatorControl.GreedState.Neutral;
			warIndicator.ToolTip = civ.Wars.Any() ? string.Format(L.Get(LK.UI_CIV_WAR, string.Join(" " + L.Get(LK.UI_CIV_WAR_PARTICIPANT_SEPARATOR) + " ", civ.Wars.Select(w => w.OtherCivilization(civ).Name)))) : L.Get(LHelper.Parse("UI_CIV_WAR_" + warIndicator.State.ToString().ToUpper()));
		}

		/// <summary>
		/// Patrolling is checked before acceptance; for example, danger 5 with acceptance 3 and
		/// patrolling 8 gives Warning, and danger 9 gives Evil.
		/// </summary>
		private void UpdateDangerState()
		{
			float threatLevel = civ.TotalDanger;
			float acceptance = civ.DangerAcceptance;
			float patrolling = civ.DangerPatrollingLevel;

			dangerIndicator.State = threatLevel > patrolling ? GreedIndicatorControl.GreedState.Evil : threatLevel > acceptance ? GreedIndicatorControl.GreedState.Warning : GreedIndicatorControl.GreedState.Neutral;
			dangerIndicator.ToolTip = L.Get(LHelper.Parse("UI_CIV_DANGER_" + dangerIndicator.State.ToString().ToUpper()));
		}

		private void OnWarMarksChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			AddRemoveWarMarks();
		}

		/// <summary>
		/// Appends mark controls starting from the current child count; for example, two existing
		/// controls and five marks add three more.
		/// </summary>
		private void AddRemoveWarMarks()
		{
			int warmarkCount = civ.WarMarks.Count;
			for (int i = warMarkLayout.Children.Count; i < warmarkCount; i++)
			{
				var c = new UIControl();
				c.Style = "DetailWindow.Civ.Warmark";
				warMarkLayout.Children.Add(c);
			}

			// The inner assignment shows the mark layout only when there is at least one mark, and
			// the empty text takes the opposite visibility.
			emptyWarMarkLayout.IsVisible = !(warMarkLayout.IsVisible = warmarkCount > 0);
		}

		/// <summary>
		/// Refreshes the army text as well, because that text displays StatStrength.
		/// </summary>
		private void OnCityStrengthChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			SetDefensesText();
			SetArmyText();
		}

		private void SetDefensesText()
		{
			cityStrengthText.Text = ((int) civ.CivilizationDefenseStrength).ToString(CultureInfo.InvariantCulture);
		}

		private void OnArmyChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			SetArmyText();
		}

		/// <summary>
		/// While Army is below MaxArmy, the strength number is disabled, the training bar shows,
		/// and the tooltip switches to the building text; at full army, the bar hides and the
		/// number is enabled.
		/// </summary>
		private void SetArmyText()
		{
			var isBuildingArmy	= civ.Army < civ.MaxArmy;
			armyStrengthText.Text		= ((int)civ.StatStrength).ToString(CultureInfo.InvariantCulture);
			armyStrengthText.IsEnabled	= !isBuildingArmy;
			armyTrainingProgress.IsVisible = isBuildingArmy;
			armyTrainingProgress.Value = civ.Army % 1f;
			armyStrengthControl.ToolTip = isBuildingArmy ? L.Get(LK.UI_CIV_ARMY_BUILDING_TOOLTIP) : L.Get(LK.UI_CIV_ARMY_STRENGTH_TOOLTIP);
		}

		private void OnAweChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			aweText.Text = BuildAweString();
		}

		/// <summary>
		/// Truncates ApathyRR to a whole number, so 4.9 shows as "4".
		/// </summary>
		private string BuildAweString()
		{
			return $"{(int)civ.ApathyRR}";
		}

		/// <summary>
		/// Irresponsibility drives the segment bar and the warning levels of both the giant-hunting
		/// and war indicators, so all three are refreshed together.
		/// </summary>
		private void OnIrrisponsibilityChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			UpdateIrrisposibilityBar();
			UpdateGiantHuntingState();
			UpdateWarState();
		}

		/// <summary>
		/// Each segment stands for ten points, and segment i turns evil when (i+1)*10 is at most
		/// the value; for example, 35 makes segments 0 to 2 evil and the other seven normal.
		/// </summary>
		private void UpdateIrrisposibilityBar()
		{
			float greed = civ.Irresponsibility;
			for (int i = 0; i < greedPanel.VisualChildren.Count; i++)
			{
				greedPanel.VisualChildren[i].Style = ((i+1)*10 <= greed) ? "DetailWindow.Civ.GreedIndicator.Evil" : "DetailWindow.Civ.GreedIndicator.Normal";
			}
		}

		private void OnDestroyed(object sender, EventArgs e)
		{
			Destroy();
		}

		/// <summary>
		/// Rounds both values up before truncating to int; for example, HP 12.1 and MaxHP 40 give
		/// "13/40".
		/// </summary>
		private string BuildHealthBarText()
		{
			return $"{(int)Math.Ceiling(Model.HP)}/{(int)Math.Ceiling(Model.MaxHP)}";
		}

		/// <summary>
		/// Removes every handler added in OnLoad so the model stops updating controls of an
		/// unloaded window.
		/// </summary>
		protected override void OnUnload()
		{
			base.OnUnload();
			Model.Destroyed	-= OnDestroyed;

			Model.PropertyChanged[CivilizationProperties.HP]					-= OnHPChanged;
			Model.PropertyChanged[CivilizationProperties.MaxHP]					-= OnMaxHPChanged;
			Model.PropertyChanged[CivilizationProperties.Irrisponsibility]		-= OnIrrisponsibilityChanged;
			Model.PropertyChanged[CivilizationProperties.ApathyRR]				-= OnAweChanged;
			Model.PropertyChanged[CivilizationProperties.Army]					-= OnArmyChanged;
			Model.PropertyChanged[CivilizationProperties.MaxArmy]				-= OnArmyChanged;
			Model.PropertyChanged[CivilizationProperties.StatStrength]	-= OnCityStrengthChanged;
			Model.PropertyChanged[CivilizationProperties.WarMarks]		-= OnWarMarksChanged;
			Model.PropertyChanged[CivilizationProperties.TotalDanger]			-= OnDangerChanged;
			Model.PropertyChanged[CivilizationProperties.DangerAcceptance]		-= OnDangerChanged;
			Model.PropertyChanged[CivilizationProperties.DangerPatrollingLevel]	-= OnDangerChanged;

		}

		/// <summary>
		/// Updates the bar's maximum and rebuilds the text, since the text shows both values.
		/// </summary>
		private void OnMaxHPChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			healthBar.Maximum		= Model.MaxHP;
			healthBarText.Text	= BuildHealthBarText();
		}

		/// <summary>
		/// Moves the bar and rebuilds the "HP/MaxHP" text.
		/// </summary>
		private void OnHPChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			healthBar.Value		= Model.HP;
			healthBarText.Text	= BuildHealthBarText();
		}
	}
}
