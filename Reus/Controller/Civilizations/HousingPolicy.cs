/*
 * Runs a civilization's building policy once per second. When HousingDelay has built up and no
 * upgrade task is pending, one block is put under construction. That block is either a new
 * building on an empty block or an upgrade of a working one, depending on whether building count
 * or average building value lags behind the goal set by current stats. Each tick a task is created
 * for every block under construction. At most one decaying building is queued for repair when
 * uncovered decay outweighs lost HP, and challenge build tasks are added for a non-ocean challenge
 * in progress. Drift is fixed at 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Civilizations.Tasks;
using Reus.Settings.Model;

using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller.Civilizations
{
	public class HousingPolicy : AbstractPolicy
	{
		private static readonly HousingParameters Parameters = ModelSettings.Instance.CivParams.Housing;

		private double timeSinceLastStructure;

		private readonly int MaxRealEstateValue;
		
		/// <summary>
		/// Target building counts per stat, set at construction as slot fractions times the number
		/// of real estate blocks.
		/// </summary>
		private readonly float popNumHouses, wealthNumHouses, techNumHouses;
		/// <summary>
		/// Target average values per stat: the highest building value times a per-stat factor,
		/// computed once when the type is initialized.
		/// </summary>
		private static readonly float popMaxValue, wealthMaxValue, techMaxValue;
		
		private class Pair
		{
			public Pair(int patchInd, AssetSlot slot) {
				PatchIndex=patchInd;
				Slot=slot;
			}

			public int PatchIndex
			{
				get;
				set;
			}

			public AssetSlot Slot
			{
				get;
				set;
			}
		}

		static HousingPolicy()
		{
			var boatMaxValue = BuildingProperties.All.Max(b => b.Value);

			popMaxValue = boatMaxValue * Parameters.PopMaxValue;
			wealthMaxValue = boatMaxValue * Parameters.WealthMaxValue;
			techMaxValue = boatMaxValue * Parameters.TechMaxValue;
		}

		public HousingPolicy(Civilization model) : base(model)
		{
			this.popNumHouses = Parameters.PopSlotsUsed * this.Civilization.MyRealEstate.Count();
			this.wealthNumHouses = Parameters.WealthSlotsUsed * this.Civilization.MyRealEstate.Count();
			this.techNumHouses = Parameters.TechSlotsUsed * this.Civilization.MyRealEstate.Count();

			this.timeSinceLastStructure = 0;
			
			this.MaxRealEstateValue = this.Civilization.MyRealEstate.Sum(b => b.MaxValue);
		}

		public override float UpdateDrift()
		{
			return Drift = 1.0f;
		}

		protected override void Tick(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// The Max keeps the accumulated time from going below zero.
			this.timeSinceLastStructure += gameTime.ElapsedGameTime.TotalSeconds;
			this.timeSinceLastStructure = Math.Max(this.timeSinceLastStructure, 0);

			// The delay is subtracted only on success, so a failed attempt retries on the next
			// tick and any surplus time carries over.
			if (this.timeSinceLastStructure >= Parameters.HousingDelay && !this.taskList.OfType<UpgradeBlockTask>().Any())
			{
				// is there any building context to upgrade, we do not have enough houses
				if (this.TryUpgradeBlock())
					this.timeSinceLastStructure -= Parameters.HousingDelay;
			}

			this.Civilization.MyRealEstate
				.Where(b => b.State == BlockState.UnderConstruction)
				.Foreach(b => this.CreateTask(new UpgradeBlockTask(this.Civilization.Planet, b)));

			// A block qualifies when decay not yet covered by repair tasks, minus its own,
			// averaged over all built blocks, is at least the fraction of HP lost. Example: HP 60
			// of 100 means 0.4 lost; 5 buildings with 3 other uncovered decay give 0.6, which
			// queues the block.
			if (this.taskList.OfType<RepairBlockTask>().Count() < 3)
			{
				// is any building decaying?
				float totalRemainingDecay = this.Civilization.MyRealEstate.Sum(b => b.StateOfDecay) - this.Civilization.TaskList.OfType<RepairBlockTask>().Sum(rt => rt.Block.StateOfDecay);

				var housesWithDecay = this.Civilization.MyRealEstate.Where(b => b.BuildingProperty != BuildingProperties.None).ToList();
				int numHouses = housesWithDecay.Count;

				// if the remaining decay is bigger than our HP, make a reservation
				var rblock = housesWithDecay.FirstOrDefault(
					b => b.StateOfDecay > 0 && b.State == BlockState.NormalOperation && 
				     	(totalRemainingDecay - b.StateOfDecay) / numHouses >= 1.0f - this.Civilization.HP / this.Civilization.MaxHP);

				if (rblock != null)
				{
					this.CreateTask(new RepairBlockTask(this.Civilization.Planet, rblock));
				}
			}

			var currentChallenge = this.Civilization.Challenges.FirstOrDefault(c => c.State == CivChallengeState.WorkInProgress);

			// add some building tasks
			if (currentChallenge != null && !currentChallenge.Description.AllowedPatchTypes.Contains(PatchType.Ocean) && 
			    this.taskList.OfType<BuildChallengeTask>().Count() < 2)
			{
				this.Civilization.CreateTask(new BuildChallengeTask(Civilization.Planet, currentChallenge), 1.0f);
			}
		}

		/// <summary>
		/// Creates buildings that yield more rental (money)
		/// </summary>
		/// <returns>true if a block was put under construction, false else</returns>
		private bool TryUpgradeBlock()
		{
			// calculate the civ strategie from stats
			float pop = Civilization.Population / Parameters.StatMax;
			float wealth = Civilization.Wealth / Parameters.StatMax;
			float tech = Civilization.Technology / Parameters.StatMax;

			// Each stat's fraction of StatMax weights its targets. hRatio compares the built count
			// with the house goal, and vRatio compares the mean building value with the value
			// goal. Example: 4 buildings against a goal of 8 give hRatio 0.5, which beats a vRatio
			// of 0.9, so an empty block is started.
			float numHousesGoal = pop * popNumHouses + wealth * wealthNumHouses + tech * techNumHouses;
			float realEstateGoal = pop * popMaxValue + wealth * wealthMaxValue + tech * techMaxValue;

			int numBlocks = this.Civilization.MyRealEstate.Count(b => b.BuildingProperty != BuildingProperties.None);
			float hRatio = (float)(numBlocks) / (numHousesGoal);
			var builtBlocks = this.Civilization.MyRealEstate.Where(b => b.BuildingProperty != BuildingProperties.None).Take(numBlocks);
			float vRatio = builtBlocks.Any()
				? builtBlocks.Average(b => (float)(b.BuildingProperty.Value)) / realEstateGoal
				: float.PositiveInfinity;

			if (hRatio < 1 || vRatio < 1)
			{
				Block block;

				if (hRatio < vRatio)
				{
					// The empty blocks are shuffled before ArgMax on MaxHeight, so their order
					// among equal heights is random.
					block = this.GetEmptyBlocks().Shuffle(RandomHelper.Random).ArgMax(b => (int)b.MaxHeight);

					if (block != null)
					{
						block.State = BlockState.UnderConstruction;
						return true;
					}
					return false;
				}
				else
				{
					// we need better buildings, find possible upgrades
					var possibilities = this.GetPossibleUpgrades().ToArray();
					// Candidates are working, built blocks with no decay; one of them is picked at
					// random.
					int count = possibilities.Count();

					if (count == 0)
						return false;

					// choose a better building
					var choice = possibilities.RandomEntry();

					if (choice != null)
					{
						choice.State = BlockState.UnderConstruction;
						return true;
					}
				}
			}

			return false;
		}

		private IEnumerable<Block> GetEmptyBlocks()
		{
			foreach (var block in this.Civilization.MyRealEstate)
			{
				if (block.BuildingProperty == BuildingProperties.None)
					yield return block;
			}
		}

		private IEnumerable<Block> GetPossibleUpgrades()
		{
			foreach (var block in this.Civilization.MyRealEstate.Where(
				(Block b) => b.State == BlockState.NormalOperation && b.BuildingProperty != BuildingProperties.None && b.StateOfDecay == 0))
			{
				yield return block;
			}
		}

		public override float TickRate 
		{
			get { return 1.0f; }
		}
	}
}
