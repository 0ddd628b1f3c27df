/*
 * Builds the panel for one civilization in the global UI: a health bar, the name, the greed
 * indicator and growth control, readouts for population, wealth and technology, and two buttons.
 * OnLoad creates every child and fills it from the model. A handler on the matching model property
 * keeps each child current, and the challenge button follows the challenge collection instead.
 * Button clicks act only by queuing selection and camera actions on the UserActionPump given to
 * the constructor.
 */
using Reus.Actions;
using Reus.Model.Civilizations;
using Reus.View.UI.Controls;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Reus.View.Common;
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Reus.View.UI.Global
{
	internal class CityUI : UIControl, IRepresentation<Civilization>
	{
		/// <summary>
		/// The civilization this panel shows, exposed through Model for IRepresentation.
		/// </summary>
		private readonly Civilization model;

		private ProgressBar healthBar;
		private FancyButton cityButton;
		private FancyButton challengeButton;

		private RichTextBlock nameBlock;
		private RichTextBlock population;
		private RichTextBlock wealth;
		private RichTextBlock technology;

		/// <summary>
		/// The buttons only queue actions here and never carry them out directly.
		/// </summary>
		private UserActionPump actionPump;

		public Civilization Model					{ get { return this.model; } }

		public CityUI(Civilization model, UserActionPump actionPump)
		{
			this.model = model;
			this.actionPump = actionPump;
			this.Style = "CityUI";
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			this.healthBar = new QuaviBex.UI.Controls.ProgressBar();
			this.healthBar.Style = "CityUI.Health";
			// Both fields start from the current model. The two handlers below then update Maximum
			// and Value separately as each property changes.
			this.healthBar.Maximum = Model.MaxHP;
			this.healthBar.Value = Model.HP;

			Model.PropertyChanged[Reus.Model.Civilizations.CivilizationProperties.MaxHP] +=
				(object s, Model.PropertyChangedEventArgs<Reus.Model.Civilizations.CivilizationProperties> e) => {
					healthBar.Maximum = Model.MaxHP;
				};

			Model.PropertyChanged[Reus.Model.Civilizations.CivilizationProperties.HP] +=
				(object s, Model.PropertyChangedEventArgs<Reus.Model.Civilizations.CivilizationProperties> e) => {
					healthBar.Value = Model.HP;
				};

			this.Children.Add(this.healthBar);

			this.cityButton = new FancyButton();
			this.cityButton.Style = "GlobalUI.Button.City";
			// Fixed offsets inside the panel: the city button sits at X -1 and the challenge
			// button at X 302, both at Y 12.
			this.cityButton.X = -1;
			this.cityButton.Y = 12;
			this.cityButton.Click += OnCityButtonClicked;

			this.Children.Add(this.cityButton);

			this.challengeButton = new FancyButton();
			this.challengeButton.Style = "GlobalUI.Button.Challenge";
			this.challengeButton.X = 302;
			this.challengeButton.Y = 12;
			this.challengeButton.Click += OnChallengeButtonClicked;

			// This must run after challengeButton is assigned, because it sets that field's
			// IsEnabled. It sets the starting state, and the collection handler attached at the
			// end of OnLoad keeps it current.
			EnableDistableChallengeButton();

			this.Children.Add(this.challengeButton);

			this.nameBlock = new RichTextBlock(Model.Name);
			this.nameBlock.Style = "CityUI.Name";

			this.Children.Add(this.nameBlock);

			var StackPanel = new StackPanel();
			StackPanel.Orientation = Orientation.Horizontal;
			StackPanel.HorizontalAlignment = HorizontalAlignment.Left;
			StackPanel.VerticalAlignment = VerticalAlignment.Top;
			// Both child controls get the same model and attach their own handlers to it in their
			// own OnLoad.
			StackPanel.VisualChildren.Add(new CityGreedIndicator(Model));
			StackPanel.VisualChildren.Add(new CityGreedGrowthControl(Model));
			StackPanel.Margin = new Microsoft.Xna.Framework.Vector4(0, 4, 67, 0);
			this.Children.Add(StackPanel);

			// Each readout starts from the current value and is rebuilt in full by a handler on
			// the matching model property.
			this.population = new RichTextBlock(BuildPopulationString());
			this.population.Style = "CityUI.Population";

			Model.PropertyChanged[Reus.Model.Civilizations.CivilizationProperties.Population] +=
				(object s, Model.PropertyChangedEventArgs<Reus.Model.Civilizations.CivilizationProperties> e) => {
					population.Text = BuildPopulationString();
				};

			this.Children.Add(this.population);

			this.wealth = new RichTextBlock(BuildWealthString());
			this.wealth.Style = "CityUI.Wealth";

			Model.PropertyChanged[Reus.Model.Civilizations.CivilizationProperties.Wealth] +=
				(object s, Model.PropertyChangedEventArgs<Reus.Model.Civilizations.CivilizationProperties> e) => {
					wealth.Text = BuildWealthString();
				};

			this.Children.Add(this.wealth);

			this.technology = new RichTextBlock(BuildTechnologyString());
			this.technology.Style = "CityUI.Technology";

			Model.PropertyChanged[Reus.Model.Civilizations.CivilizationProperties.Technology] +=
				(object s, Model.PropertyChangedEventArgs<Reus.Model.Civilizations.CivilizationProperties> e) => {
					technology.Text = BuildTechnologyString();
				};

			this.Children.Add(this.technology);

			// Attached last, after the button exists, so any change to the collection finds
			// challengeButton already assigned.
			Model.Challenges.CollectionChanged += OnEnableDistanceChallengeButton;
		}

		/// <summary>
		/// The int cast truncates toward zero, so 12.9 shows as 12. The bracketed token goes before
		/// the number as part of the RichTextBlock text.
		/// </summary>
		private string BuildTechnologyString()	{ return string.Format("[Icons.Technology] {0}", (int)model.Technology); }
		private string BuildWealthString()		{ return string.Format("[Icons.Wealth] {0}",     (int)model.Wealth); }
		private string BuildPopulationString()	{ return string.Format("[Icons.Population] {0}", (int)model.Population); }

		private void OnEnableDistanceChallengeButton(object sender, NotifyCollectionChangedEventArgs e)
		{
			EnableDistableChallengeButton();
		}

		private void EnableDistableChallengeButton()
		{
			// Enabled exactly when the challenge collection has at least one entry.
			challengeButton.IsEnabled = Model.Challenges.Any();
		}

		private void OnCityButtonClicked(object sender, EventArgs e)
		{
			// The selection is queued before the camera move, and the camera targets the
			// civilization's Center patch at Detail zoom.
			actionPump.Queue(new SelectPatchAction(Model.Center));
			actionPump.Queue(new SetCameraTargetAction(Model.Center, SetCameraTargetZoom.Detail, false, null, null, true));
		}

		private void OnChallengeButtonClicked(object sender, EventArgs e)
		{
			// Uses the last listed challenge. Last() throws on an empty collection, and
			// EnableDistableChallengeButton keeps the button disabled in that case.
			var challenge = Model.Challenges.Last();
			actionPump.Queue(new SelectPatchAction(challenge.Patch));
			// Same two-step sequence as the city button, but aimed at the challenge's patch with
			// Action zoom.
			actionPump.Queue(new SetCameraTargetAction(challenge.Patch, SetCameraTargetZoom.Action, false, null, null, true));
		}
	}
}
