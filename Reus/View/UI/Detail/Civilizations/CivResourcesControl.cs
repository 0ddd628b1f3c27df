/*
 * Shows a civilization's population, wealth and technology as three stacked resource rows, with a
 * prosperity total beneath them. The rows, the text and the change subscriptions are created in
 * OnLoad, and the subscriptions are removed in OnUnload. The prosperity text therefore stays
 * current only while the control is loaded.
 */
namespace Reus.View.UI.Detail.Civilizations
{
	using System;

	using Microsoft.Xna.Framework;

	using QuaviBex.UI;
	using QuaviBex.UI.Controls;

	using Reus.Localization;
	using Reus.Model;
	using Reus.Model.Civilizations;

	internal class CivResourcesControl : UIControl
	{
		private readonly Model.Civilizations.Civilization civ;
		private TextBlock prosperityText;

		public CivResourcesControl(Model.Civilizations.Civilization civ)
		{
			this.civ = civ;
			this.Style = "DetailWindow.Civ.Resources";
			this.Margin = new Vector4(0, 5, 0, 0);
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// Each row gets getters for its current value, its total, its growth and the shared
			// ApathyRR value, plus the matching property keys. The rows sit 22 units apart
			// vertically, at 2, 24 and 46.
			this.Children.Add(new ResourceControl(this.civ, 46, 2, LK.Population,
				() => this.civ.Population, () => this.civ.TotalFood, () => this.civ.PopulationGrowth, () => this.civ.ApathyRR,
				CivilizationProperties.Population, CivilizationProperties.TotalFood,
				CivilizationProperties.PopulationGrowth, CivilizationProperties.ApathyRR));

			this.Children.Add(new ResourceControl(this.civ, 46, 24, LK.Wealth,
				() => this.civ.Wealth, () => this.civ.TotalValuables, () => this.civ.WealthGrowth, () => this.civ.ApathyRR,
				CivilizationProperties.Wealth, CivilizationProperties.TotalValuables,
				CivilizationProperties.WealthGrowth, CivilizationProperties.ApathyRR));

			this.Children.Add(new ResourceControl(this.civ, 46, 46, LK.Technology,
				() => this.civ.Technology, () => this.civ.TotalMechanics, () => this.civ.TechnologyGrowth, () => this.civ.ApathyRR,
				CivilizationProperties.Technology, CivilizationProperties.TotalMechanics,
				CivilizationProperties.TechnologyGrowth, CivilizationProperties.ApathyRR));

			// The text is built once here so it is correct before any change event fires.
			this.prosperityText = new TextBlock(this.BuildProsperityText()) {Margin = new Vector4(0, 67, 0, 0), HorizontalAlignment = HorizontalAlignment.Center, Font = "Game"};
			this.Children.Add(this.prosperityText);

			// Only these three properties feed the prosperity sum, so only changes to them refresh
			// the text.
			this.civ.PropertyChanged[CivilizationProperties.Population] += this.OnProsperityChanged;
			this.civ.PropertyChanged[CivilizationProperties.Wealth] += this.OnProsperityChanged;
			this.civ.PropertyChanged[CivilizationProperties.Technology] += this.OnProsperityChanged;
		}

		protected override void OnUnload()
		{
			base.OnUnload();

			// These lines remove exactly the handlers added in OnLoad. Otherwise the
			// civilization's events would keep referencing and calling into the unloaded control.
			this.civ.PropertyChanged[CivilizationProperties.Population] -= this.OnProsperityChanged;
			this.civ.PropertyChanged[CivilizationProperties.Wealth] -= this.OnProsperityChanged;
			this.civ.PropertyChanged[CivilizationProperties.Technology] -= this.OnProsperityChanged;
		}

		private void OnProsperityChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			this.prosperityText.Text = this.BuildProsperityText();
		}

		private string BuildProsperityText()
		{
			// Prosperity is the three values summed and rounded down: 10.6 + 4.3 + 2.5 = 17.4
			// shows as 17.
			return L.Get(LK.Prosperity, Math.Floor(civ.Population + civ.Wealth + civ.Technology));
		}
	}
}
