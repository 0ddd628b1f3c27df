/*
 * Runs mine evolution on the planet surface. Player evolve actions for mine assets are queued by
 * the sink and placed on the next Update, which also removes any mine whose death connector is
 * invalid unless it can evolve on the spot. On each tick, at a TickRate of 0.1, every mine whose
 * last evolution is older than the flora evolution delay tries a random evolution through Evolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller {
	class MineController : StepController {
		#region Instance Start
		private readonly List<KeyValuePair<MineAsset, MineDefinition>> pendingEvolutions = new List<KeyValuePair<MineAsset, MineDefinition>>();
		#region Constructor
		public MineController(Planet planet, UserActionPump actionPump){
		this.planet = planet;
			actionPump.AddSink<EvolveAssetAction>(OnEvolveAsset, a => a.Asset is MineAsset);
		}
		private void OnEvolveAsset (EvolveAssetAction evolution) {
			// A second request for an asset that is already pending is ignored, whether it is
			// flagged on the asset or already in the queue.
			if (evolution.Asset.HasPendingEvolution || pendingEvolutions.Any(e => e.Key == evolution.Asset)) return;
			evolution.Asset.HasPendingEvolution = true;
			pendingEvolutions.Add(new KeyValuePair<MineAsset, MineDefinition>((MineAsset)evolution.Asset, (MineDefinition)evolution.EvolutionAdvertiser.EvolutionDefinition));
		}
		#endregion
		#endregion
		#region Instance End
		#region Methods
		public override void Update(GameTime gameTime) {
			base.Update(gameTime);
			foreach (var pendingEvolution in pendingEvolutions) {
				// The new mine replaces the old one on the same patch and keeps its level bonuses.
				planet.Mines.PlaceMine(pendingEvolution.Value, pendingEvolution.Key.Patch, pendingEvolution.Key.LevelBonusses);
			}
			pendingEvolutions.Clear();
			// Mines are copied to an array first, so the loop does not enumerate the surface while
			// mines are removed or replaced.
			foreach (var mine in planet.Surface.Select(p => p.Mine).NotNull().ToArray()) {
				// Evolving is tried before removal; a mine that finds an evolution is replaced
				// instead of removed.
				if (!mine.DeathConnector.IsValid && !Evolve(mine)) mine.Remove();
			}
		}
		protected override void Tick(GameTime gameTime) {
			foreach (var patch in planet.Surface) {
				if (patch.Mine != null && patch.LastEvolutionTime + TimeSpan.FromSeconds(planet.Parameters.Flora.EvolutionDelay) < gameTime.TotalGameTime) {
					// The time is stamped only on success, so a mine that failed to evolve retries
					// on the next tick.
					if (Evolve(patch.Mine)) patch.LastEvolutionTime = gameTime.TotalGameTime;
				}
			}
		}
		private bool Evolve (MineAsset assetToEvolve) {
			MineDefinition mine = null;
			// Picks an evolution by cumulative chance. With roll 0.5 and chances 0.3 then 0.4, the
			// first fails (0.3 < 0.5), roll becomes 0.2, and the second wins. Chances summing below
			// 1 leave room for no evolution.
			var roll = RandomHelper.NextFloat();
			// Candidates are evolutions that are not advertised (Advertise below 0), not globally
			// locked, and pass both mine placement checks and all growth requirements.
			foreach (var evolution in assetToEvolve.Definition.Evolutions.Where(e => e.Advertise < 0 && !e.Asset.IsGloballyLocked && MineLogic.MeetsRequirements(e.Asset, assetToEvolve.Patch, assetToEvolve) == FailureReason.None && (e.Requirements == null || e.Requirements.Length == 0 || e.Requirements.All(r=>r.CheckGrowthRequirements(e.Asset, planet, assetToEvolve.Patch, assetToEvolve) == FailureReason.None)))) {
				if (evolution.Chance >= roll) {
					mine = evolution.Asset;
					break;
				}
				roll -= evolution.Chance;
			}
			if (mine == null) return false;
			planet.Mines.PlaceMine(mine, assetToEvolve.Patch, assetToEvolve.LevelBonusses);
			return true;
		}
		#endregion
		#region Properties
		public override float TickRate { get { return 0.1f; } }
		#endregion
		#endregion
		#region Fields
		private readonly Planet planet;
		#endregion
	}
}
