/*
 * Clears each patch's fertility boost once its Duration in seconds has elapsed since its
 * StartTime, measured against total game time.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;

namespace Reus.Controller
{
    internal class FertilityBoostController : StepController
    {
        private readonly Planet planet;

        public FertilityBoostController(Planet planet)
        {
            this.planet = planet;
        }

        protected override void Tick(GameTime gameTime)
        {
            planet.Surface.Where(p => p.Boost != null).ToList().ForEach(p =>
                {
                    // A Duration of 0 is never cleared here. With a start of 40s and a duration of
                    // 15, the boost is cleared on the first tick at or after 55s.
                    if (p.Boost.Duration != 0 && gameTime.TotalGameTime.TotalSeconds >= p.Boost.StartTime.TotalSeconds +
                        p.Boost.Duration)
                    {
                        p.Boost = null;
                    }
                });
        }

        public override float TickRate
        {
            get
            {
                return 0.1f;
            }
        }
    }
}
