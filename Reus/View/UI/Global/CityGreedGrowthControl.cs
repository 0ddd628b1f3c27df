/*
 * Sorts a civilization's growth into one of four states and exposes the state's name as the
 * control's visual state. OnLoad subscribes one handler to the model properties the calculation
 * reads and then computes a first state. Each change to any of those properties recomputes the
 * whole state, and OnUnload removes the same handlers. The sorting compares the largest of three
 * resource surpluses against a limit that rises with ApathyRR.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Size=System.Drawing.Size;

namespace Reus.View.UI.Global
{
	internal class CityGreedGrowthControl : UIControl
	{
		private readonly Civilization civ;
		/// <summary>
		/// Stays Nothing until OnLoad runs the first calculation.
		/// </summary>
		private State state = State.Nothing;

		/// <summary>
		/// The enum member name, such as "GrowingFast", is the string this control reports as its
		/// visual state.
		/// </summary>
		public override string VisualState
		{
			get { return this.state.ToString(); }
		}

		public CityGreedGrowthControl(Civilization civ)
		{
			this.civ = civ;
			this.Style = "CityUI.GreedGrowth";
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			// These are the seven properties that CalculateState reads from the model. Each one
			// subscribed here is removed again in OnUnload.
			civ.PropertyChanged[CivilizationProperties.ApathyRR] += OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.TotalValuables] += OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.TotalFood] += OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.TotalMechanics] += OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Population] += OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Technology] += OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Wealth] += OnValueChanged;

			// Computed after the handlers are attached, so a change that arrives between the two
			// steps still leads to a recalculation.
			state = CalculateState();
		}

		/// <summary>
		/// All seven subscriptions share this handler. The event arguments are ignored, and the
		/// state is rebuilt from the current model values.
		/// </summary>
		private void OnValueChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			state = CalculateState();
		}

		protected override void OnUnload()
		{
			civ.PropertyChanged[CivilizationProperties.ApathyRR] -= OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.TotalValuables] -= OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.TotalFood] -= OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.TotalMechanics] -= OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Population] -= OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Technology] -= OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Wealth] -= OnValueChanged;

			base.OnUnload();
		}

		enum State
		{
			Nothing,
			Growing,
			GrowingFast,
			GrowingIrresponsible
		}

		private State CalculateState()
		{
			GrowthParameters gp = ModelSettings.Instance.CivParams.Growth;

			// Each term is a resource's supported level minus its current level, scaled by a
			// growth rate, and only the largest of the three pairs counts. For example, TotalFood
			// 10, PopulationSustainance 2, Population 15 and AbundanceToPopGrowth 0.5 give (20 -
			// 15) * 0.5 = 2.5.
			float totalContentment = Math.Max
				(
					(civ.TotalFood * gp.PopulationSustainance - civ.Population) * gp.AbundanceToPopGrowth,
					Math.Max
						(
							(civ.TotalMechanics * gp.TechnologySustainance - civ.Technology) * gp.MechanicsToTechGrowth,
							(civ.TotalValuables * gp.WealthSustainance - civ.Wealth) * gp.ValuablesToWealthGrowth
						)
				);

			float greedModPerPatch = (float) civ.ApathyRR;

			// The limit grows linearly with ApathyRR. With GreedThreshold 2, ApathyRR 1 and
			// ReductionRankPower 1 it is 3, so a contentment of 2.5 is not above 3 but is above
			// 1.5 and yields GrowingFast.
			float irresponsibleGrowthTreshold = gp.GreedThreshold + greedModPerPatch * gp.ReductionRankPower;

			// The checks run from the highest band down, and the first match wins. The Growing
			// band uses a fixed floor of 0.2 that does not depend on the settings.
			if (totalContentment > irresponsibleGrowthTreshold)
				return State.GrowingIrresponsible;
			else if (totalContentment > irresponsibleGrowthTreshold / 2)
				return State.GrowingFast;
			else if (totalContentment > .2f)
				return State.Growing;
			else
				return State.Nothing;
		}
	}
}
