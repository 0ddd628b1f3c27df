/*
 * Every 0.5 s tick, fires the "Boost" trigger on boosted patches about every 2 s of game time and
 * updates each patch's updateable items, removing any whose Update returns false.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex.Extensions;

namespace Reus.Controller {
	public class PatchItemController : StepController {
		#region Static Fields
		#endregion
		#region Instance Start
		#region Constructor
		public PatchItemController (Planet planet) {
			this.planet = planet;
			newParticleTime = planet.GameTime.TotalSeconds;
		}
		#endregion
		#region Methods
		protected override void Tick (GameTime gameTime) {
			if (gameTime.TotalGameTime.TotalSeconds > newParticleTime) {
				planet.Surface.Foreach(p => {
					if (p.Boost != null) p.Trigger("Boost");
				});
				// Adding 2 instead of resetting from the current time keeps a steady schedule; if
				// it falls behind, it catches up by one trigger per tick.
				newParticleTime += 2;
			}
			foreach (var patch in planet.Surface) {
				// Items are copied first so removing finished ones does not disturb the
				// enumeration.
				var updateables = patch.PatchItems.OfType<IUpdateablePatchItem>().ToArray();
				updateables.Where(i => !i.Update(gameTime)).Foreach(item => item.Patch.PatchItems.Remove(item));
			}
		}
		#endregion
		#region Properties
		public override float TickRate { get { return 0.5f; } }
		#endregion
		#endregion
		#region Fields
		private readonly Planet planet;
		private double newParticleTime;
		#endregion
	}
}
