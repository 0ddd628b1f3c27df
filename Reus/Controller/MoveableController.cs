/*
 * Updates every animal and civilization guy. UpdateMind and UpdateSpeed run in round-robin batches
 * sized so that a full pass over the list takes about TickTime (0.05 s), while UpdateState runs on
 * all of them every frame. The elapsed time handed to them is capped at MaxTimeDelta.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Reus.Model;

namespace Reus.Controller {
	public class MoveableController : IController {
		#region Static Fields
		public const double MaxTimeDelta = 0.2f;
		private const double TickTime = 0.05;
		#endregion

		#region Instance Start

		#region Constructor
		public MoveableController(Planet planet) { this.planet = planet; previousUpdateIndex = 0; updatesLeft = 0; }
		#endregion
		#endregion
		#region Instance End
		#region Methods
		public void Update(GameTime gameTime) {
			var correctedGameTime = TimeSpan.FromSeconds(MaxTimeDelta);
			if (gameTime.ElapsedGameTime.TotalSeconds < correctedGameTime.TotalSeconds) correctedGameTime = gameTime.ElapsedGameTime;
			var moveables = planet.Animals.Sources.SelectMany(s => s.Animals).Cast<Moveable>().Concat(planet.Civilizations.SelectMany(civ => civ.Guys)).ToList();
			// E.g. 200 moveables and a 0.025 s frame add 100 updates; the fractional remainder
			// carries to the next frame, and a frame of 0.05 s or longer adds at most one full
			// pass.
			updatesLeft += (float)(moveables.Count * Math.Min(1, gameTime.ElapsedGameTime.TotalSeconds / TickTime));
			while (updatesLeft >= 1) {
				var batch = moveables.Skip(previousUpdateIndex).Take((int)updatesLeft);
				var batchLength = batch.Count();
				// The start index wraps, so the next batch continues from where this one stopped.
				previousUpdateIndex = (previousUpdateIndex + batchLength) % moveables.Count;
				updatesLeft -= batchLength;
				Parallel.ForEach(batch, moveable => moveable.UpdateMind(correctedGameTime));
				Parallel.ForEach(batch, moveable => moveable.UpdateSpeed(correctedGameTime));
			}
			Parallel.ForEach(moveables, moveable => moveable.UpdateState(correctedGameTime));
		}
		#endregion
		#endregion

		#region Fields

		private readonly Planet planet;
		private float updatesLeft;
		private int previousUpdateIndex;
		#endregion
	}
}
