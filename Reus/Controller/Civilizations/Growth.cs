/*
 * Advances a civilization on a fixed tick. Each Tick recomputes max and current HP from
 * population, wealth and technology, and refreshes the growth rates through UpdateGrowthSpeed. It
 * then sets the danger values and calls GrowReach to gain or lose territory. After that it applies
 * the new rates to the three stats under soft and hard caps, and accumulates apathy, greed and
 * toxicity. Finally it moves reach points according to the danger state, regenerates the army
 * toward the cap from ComputeMaxArmy, and re-derives the civilization type from its city center.
 * Growth rates are set before they are applied in the same tick, while GrowReach spends reach
 * points from earlier ticks.
 */
using System;
using System.Linq;

using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Civilizations;
using Reus.Settings.Model;

using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller.Civilizations
{
	/// <summary>
	/// Controls civ growth.
	/// </summary>
	public class Growth : StepController
	{
		/// <summary>
		/// Taken from the civilization once, at construction.
		/// </summary>
		private GrowthParameters parameters;
		public Civilization Civilization { get; set; }

		private double alarm;
		/// <summary>
		/// Keeps TickRate at 0 until the first Tick has run; after that TickRate reports the
		/// configured TickTime.
		/// </summary>
		private bool firstGrowTick = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="Reus.Controller.Civilizations.Growth"/> class.
		/// </summary>
		/// <param name="civilization">Civilization.</param>
		public Growth(Civilization civilization)
		{
			parameters = civilization.Parameters.Growth;
			this.Civilization = civilization;
			alarm = 0;
		}

		/// <summary>
		/// Each stat's ceiling is its resource total times its sustainance factor, and its growth
		/// rate follows the gap to that ceiling. Example: food 100, PopulationSustainance 2 and
		/// population 150 give a gap of 50, so population growth is BaseGrowth plus 50 times
		/// AbundanceToPopGrowth, capped at MaxGrowth. A stat above its ceiling gets no BaseGrowth
		/// and a negative term, so it can shrink.
		/// </summary>
		private void UpdateGrowthSpeed()
		{
			float popGrowth = 0;
			float techGrowth = 0;
			float wealthGrowth = 0;
			
			float totalFood = Civilization.TotalFood;
			float totalMech = Civilization.TotalMechanics;
			float totalVal = Civilization.TotalValuables;

			// BaseGrowth is added only while the stat is strictly below its ceiling.
			if (totalFood * this.parameters.PopulationSustainance > Civilization.Population)
				popGrowth += parameters.BaseGrowth;
			if (totalMech * this.parameters.TechnologySustainance > Civilization.Technology)
				techGrowth += parameters.BaseGrowth;
			if (totalVal * this.parameters.WealthSustainance > Civilization.Wealth)
				wealthGrowth += parameters.BaseGrowth;

			popGrowth += (totalFood * this.parameters.PopulationSustainance
			              - this.Civilization.Population) * this.parameters.AbundanceToPopGrowth;

			techGrowth += (totalMech * this.parameters.TechnologySustainance
			               - this.Civilization.Technology) * this.parameters.MechanicsToTechGrowth;

			wealthGrowth += (totalVal * this.parameters.WealthSustainance
			                 - this.Civilization.Wealth) * this.parameters.ValuablesToWealthGrowth;

			// The uncapped values are kept for the irresponsibility thresholds below, so a large
			// surplus still counts even when the applied rate is clipped to MaxGrowth.
			float pg = popGrowth;
			float tg = techGrowth;
			float wg = wealthGrowth;

			// This is only an upper bound; negative growth passes through unchanged.
			popGrowth = Math.Min(popGrowth, parameters.MaxGrowth);
			techGrowth = Math.Min(techGrowth, parameters.MaxGrowth);
			wealthGrowth = Math.Min(wealthGrowth, parameters.MaxGrowth);

			// update growth values
			Civilization.PopulationGrowth.InitialValue = popGrowth;
			Civilization.TechnologyGrowth.InitialValue = techGrowth;
			Civilization.WealthGrowth.InitialValue = wealthGrowth;
			
			// update irresponsibility growth
			if (pg > parameters.GreedThreshold + (float)this.Civilization.ApathyRR * parameters.ReductionRankPower)
				Civilization.ApathyGrowth.InitialValue = parameters.GreedGrowth;
			else
				Civilization.ApathyGrowth.InitialValue = parameters.GreedGrowthMinimum;

			// Apathy above and the rates below share one rule. Apathy follows uncapped population
			// growth, toxicity follows technology and greed follows wealth. If that value exceeds
			// GreedThreshold plus ApathyRR times ReductionRankPower, the rate is GreedGrowth;
			// otherwise it is GreedGrowthMinimum. A higher ApathyRR raises the bar for all three.
			if (tg > parameters.GreedThreshold + (float)this.Civilization.ApathyRR * parameters.ReductionRankPower)
				Civilization.ToxicityGrowth.InitialValue = parameters.GreedGrowth;
			else
				Civilization.ToxicityGrowth.InitialValue = parameters.GreedGrowthMinimum;

			if (wg > parameters.GreedThreshold + (float)this.Civilization.ApathyRR * parameters.ReductionRankPower)
				Civilization.GreedGrowth.InitialValue = parameters.GreedGrowth;
			else
				Civilization.GreedGrowth.InitialValue = parameters.GreedGrowthMinimum;

			// When the state is not Normal and any of the three rates is positive, all three are
			// set to zero, so none of them rises.
			if (this.Civilization.DangerState != CivilizationDangerStates.Normal)
			{
				if (Civilization.ApathyGrowth.InitialValue > 0.0f || Civilization.GreedGrowth.InitialValue > 0.0f || Civilization.ToxicityGrowth.InitialValue > 0.0f)
				{
					Civilization.ApathyGrowth.InitialValue = 0.0f;
					Civilization.GreedGrowth.InitialValue = 0.0f;
					Civilization.ToxicityGrowth.InitialValue = 0.0f;
				}
			}
		}

		protected override void Tick(Microsoft.Xna.Framework.GameTime gameTime)
		{
			this.firstGrowTick = false;

			// STEP 1: health
			float statsMax = System.Linq.Enumerable.Max(new float[]{Civilization.Population, Civilization.Wealth, Civilization.Technology});
			// The largest stat is weighted at 75% and the mean of the three at 25%. Example: stats
			// 90, 30 and 30 give 0.75*90 + 0.25*50 = 80, which is scaled by HPModifier and added
			// to BaseHP.
			float targetHP = this.parameters.BaseHP + this.parameters.HPModifier * (0.75f * statsMax + 0.25f*(this.Civilization.Population + this.Civilization.Wealth + this.Civilization.Technology)/3.0f);
			
			// The cast truncates toward zero, so MaxHP moves only in whole HPStepSize steps and a
			// gap smaller than one step is ignored. Example: target 237, MaxHP 200 and step 25
			// give 37/25 → 1, a change of 25; a gap of -37 gives -25.
			float statBasedHPChange = (int)((targetHP - this.Civilization.MaxHP) / this.parameters.HPStepSize) * this.parameters.HPStepSize;
			
			this.Civilization.MaxHP += statBasedHPChange;
			
			// Only gains are credited to current HP. A loss lowers MaxHP, and the Min below then
			// pulls HP down to it.
			if (statBasedHPChange > 0)
				this.Civilization.HP += statBasedHPChange;
			
			// The BaseHP floor is applied after the step change.
			this.Civilization.MaxHP = Math.Max(parameters.BaseHP, this.Civilization.MaxHP);
			
			// HPRegen is a percentage of MaxHP restored per tick.
			this.Civilization.HP += this.parameters.HPRegen / 100.0f * this.Civilization.MaxHP;
			this.Civilization.HP = Math.Min(this.Civilization.HP, this.Civilization.MaxHP);

			this.UpdateGrowthSpeed();

			this.Civilization.DangerAcceptance = parameters.DangerAcceptanceBase + parameters.DangerAcceptanceModifier * this.Civilization.StatStrength;
			this.Civilization.DangerPatrollingLevel = parameters.DangerPatrollingBase + parameters.DangerPatrollingModifier * this.Civilization.StatStrength;

			// Runs before this tick's reach point change further down.
			this.GrowReach();

			// Each soft cap grows with its resource total. Each hard cap below is a percentage of
			// its soft cap.
			float popCap = parameters.BasePopulationCap + this.Civilization.TotalFood * parameters.AbundanceToPopulationCapFactor;
			float wealthCap = parameters.BaseWealthCap + this.Civilization.TotalValuables * parameters.AbundanceToPopulationCapFactor;
			float techCap = parameters.BaseTechnologyCap + this.Civilization.TotalMechanics * parameters.AbundanceToPopulationCapFactor;

			float popHardCap = parameters.HardCapPercentagePopulation / 100.0f * popCap;
			float wealthHardCap = parameters.HardCapPercentageWealth / 100.0f * wealthCap;
			float techHardCap = parameters.HardCapPercentageTechnology / 100.0f * techCap;

			// Once a stat is at or above its soft cap, its growth is scaled by SoftCapGrowthRatio;
			// the result is then clamped between zero and the hard cap. Example: population 500
			// with a cap of 500, growth 10 and ratio 0.2 becomes 502.
			float newPop = this.Civilization.Population + ((this.Civilization.Population >= popCap) ? parameters.SoftCapGrowthRatio : 1.0f) * this.Civilization.PopulationGrowth;
			float newWealth = this.Civilization.Wealth + ((this.Civilization.Wealth >= wealthCap) ? parameters.SoftCapGrowthRatio : 1.0f) * this.Civilization.WealthGrowth;
			float newTech = this.Civilization.Technology + ((this.Civilization.Technology >= techCap) ? parameters.SoftCapGrowthRatio : 1.0f) * this.Civilization.TechnologyGrowth;

			this.Civilization.Population = Microsoft.Xna.Framework.MathHelper.Clamp(newPop, 0, popHardCap);
			this.Civilization.Wealth = Microsoft.Xna.Framework.MathHelper.Clamp(newWealth, 0, wealthHardCap);
			this.Civilization.Technology = Microsoft.Xna.Framework.MathHelper.Clamp(newTech, 0, techHardCap);

			// Grow irresponsibility stats and cap them
			this.Civilization.Apathy.InitialValue = Microsoft.Xna.Framework.MathHelper.Clamp(
				this.Civilization.Apathy.InitialValue + this.Civilization.ApathyGrowth,
				0, parameters.IrresponsibilityCap);
			// Like apathy above, each irresponsibility stat adds its current rate and stays
			// between zero and IrresponsibilityCap.
			this.Civilization.Greed.InitialValue = Microsoft.Xna.Framework.MathHelper.Clamp(
				this.Civilization.Greed.InitialValue + this.Civilization.GreedGrowth,
				0, parameters.IrresponsibilityCap);
			this.Civilization.Toxicity.InitialValue = Microsoft.Xna.Framework.MathHelper.Clamp(
				this.Civilization.Toxicity.InitialValue + this.Civilization.ToxicityGrowth,
				0, parameters.IrresponsibilityCap);

			// In Urgency or Panic, reach points drain and can go negative. That debt is what lets
			// GrowReach remove patches on a later tick while disrupted.
			if (this.Civilization.DangerState == CivilizationDangerStates.Urgency)
				this.Civilization.ReachPoints -= ModelSettings.Instance.CivParams.Danger.DangerShrinkRate;
			else if (this.Civilization.DangerState == CivilizationDangerStates.Panic)
				this.Civilization.ReachPoints -= ModelSettings.Instance.CivParams.Danger.DangerShrinkRatePanic;
			else
				this.Civilization.ReachPoints += parameters.ReachPointsPerSecond;

			// Rebuild army
			float newArmy = Civilization.Army + parameters.ArmyRegenPerTick;
			// Also stores the result in the civilization's MaxArmy.
			float maxArmy = this.ComputeMaxArmy();
			
			// An army above a lowered maximum is cut down to it as well.
			if (newArmy > maxArmy)
				Civilization.Army = maxArmy;
			else
				Civilization.Army = newArmy;

			// Check for a new civ type, if type is not hardcoded
			if (!Civilization.IsTypeGrounded)
			{
				Patch[] cityCenter = Civilization.CityCenter;

				// The type becomes the PatchType value that occurs most often among the city
				// center patches.
				Civilization.CivilizationType = Enum.GetValues(typeof(PatchType)).Cast<PatchType>().ArgMax(t => cityCenter.Count(p => p.Type == t));
			}
		}

		public override float TickRate 
		{
			get { return !this.firstGrowTick ? this.parameters.TickTime : 0; }
		}

		/// <summary>
		/// The maximum is base army plus a terrain bonus for forest, desert or grass, then
		/// multiplied by 1 + ArmyWarBonus while any war exists. Example: base 10, forest bonus 5
		/// and war bonus 0.5 give 22.5.
		/// </summary>
		private float ComputeMaxArmy()
		{
			float maxArmy = this.parameters.ArmyBase;
			PatchType patchType = this.Civilization.CivilizationType;

			if (patchType == PatchType.Forest)
				maxArmy += parameters.ArmyForestBonus;
			else if (patchType == PatchType.Desert)
				maxArmy += parameters.ArmyDesertBonus;
			else if (patchType == PatchType.Grass)
				maxArmy += parameters.ArmyGrasslandBonus;

			if (this.Civilization.Wars.Any())
				maxArmy *= 1 + this.parameters.ArmyWarBonus;

			this.Civilization.MaxArmy = maxArmy;

			return maxArmy;
		}


		#region grow reach

		/// <summary>
		/// While disrupted, the civilization can only lose reach. Otherwise it buys at most one
		/// neighboring patch per call. The disruption flags of both reaches are recomputed at the
		/// end from the dangerous patches inside them.
		/// </summary>
		private void GrowReach()
		{
			if (Civilization.IsDisrupted)
			{
				// Each ReachLossCost of debt removes one patch and refunds that cost. The side
				// with more summed patch danger shrinks, and an exact tie is settled by a coin
				// flip.
				if (Civilization.ReachPoints <= -parameters.ReachLossCost)
				{
					// we want to loose territory!
					// where?
					float leftDanger= Civilization.GetReach(true).Sum(p => p.Danger);
					float rightDanger = Civilization.GetReach(false).Sum(p => p.Danger);

					int dir;
					Reach reach;

					if (leftDanger > rightDanger || (leftDanger.Equals(rightDanger) && RandomHelper.NextFloat() < 0.5f))
					{
						dir = -1;
						reach = Civilization.ReachLeft;
					}
					else
					{
						dir = 1;
						reach = Civilization.ReachRight;
					}

					Civilization.ReachPoints += parameters.ReachLossCost;
					reach.NextPatch = Civilization.Planet.Surface[reach.NextPatch.Index + dir];
					reach.Span--;
				}
			}
			else
			{

				float buyLeft = this.ComputeBuyValue(Civilization.ReachLeft.NextPatch);
				float buyRight = this.ComputeBuyValue(Civilization.ReachRight.NextPatch);

				int dir = 0;
				float buyValue = 0;
				Reach destReach = null;

				// Left is checked first, so it wins whenever both patches are affordable.
				if (Civilization.ReachPoints >= buyLeft)
				{
					dir = 1;
					buyValue = buyLeft;
					destReach = Civilization.ReachLeft;
				}
				else if (Civilization.ReachPoints >= buyRight)
				{
					dir = -1;
					buyValue = buyRight;
					destReach = Civilization.ReachRight;
				}

				// The reach's next patch moves one index in the chosen direction, its span grows,
				// and the price is paid from reach points.
				if (dir != 0)
				{
					// expand
					destReach.NextPatch = Civilization.Planet.Surface[destReach.NextPatch.Index + dir];
					destReach.Span++;
					Civilization.ReachPoints -= buyValue;
				}
			}

			// check if we're disrupted
			Patch disrupted = this.GetDisruptedPatch(true);
			this.Civilization.ReachLeft.IsDisrupted = disrupted != null;

			disrupted = this.GetDisruptedPatch(false);
			this.Civilization.ReachRight.IsDisrupted = disrupted != null;
		}

		/// <summary>
		/// Returns the first patch in that reach the civilization counts as dangerous, or null.
		/// </summary>
		private Patch GetDisruptedPatch(bool left)
		{
			return this.Civilization.GetReach(left).FirstOrDefault(this.Civilization.IsDangerous);
		}

		/// <summary>
		/// Cost is nature-asset danger and distance beyond the radius, each times its modifier,
		/// plus a terrain cost for mountain, ocean, swamp or desert when the type differs from the
		/// civilization's. A matching type lowers the discount factor instead, and so does each
		/// harmless special flora and each harmless animal source. Example: cost 40 with factor 1 -
		/// 0.2 - 2*0.1 = 0.6 gives 24.
		/// </summary>
		private float ComputeBuyValue(Patch patch)
		{
			float cost = 0;

			float discount = 1;

			// An owned patch costs infinity, so no amount of reach points can buy it.
			if (patch.Owner != null)
				return float.PositiveInfinity;

			// danger penalty
			cost += this.parameters.ReachExpandDangerModifier * patch.Slots.OfType<NatureAsset>().Sum(a => a.Definition.Danger);
			cost += this.parameters.ReachExpandDistanceModifier * (Civilization.GetDistance(patch.Index) - Civilization.Radius);
            
			
			if (patch.Type != this.Civilization.CivilizationType)
			{
				switch (patch.Type)
				{
					case PatchType.Mountain:
						cost += this.parameters.ReachExpandMountainCost;
						break;
					case PatchType.Ocean:
						cost += this.parameters.ReachExpandOceanCost;
						break;
					case PatchType.Swamp:
						cost += this.parameters.ReachExpandSwampCost;
						break;
					case PatchType.Desert:
						cost += this.parameters.ReachExpandDesertCost;
						break;

				}
			}
			else
				discount -= this.parameters.ReachExpandSameTypeDiscount;

			// patches with special fauna/flora are better to have for the inhabitants
			discount -= this.parameters.ReachExpandAssetDiscount * patch.Slots.OfType<FloraAsset>().Count(f => f.Definition.IsSpecial && f.Definition.Danger <= 0);
			discount -= this.parameters.ReachExpandAssetDiscount * patch.Slots.OfType<AnimalSourceAsset>().Count(f => f.Definition.Danger <= 0);
			
			return cost * discount;
		}

		#endregion

	}
}
