/*
 * Calls UpdateAura on each of the planet's auras every tick, iterating over a copy so an update
 * may change the Auras collection without breaking the loop.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;

namespace Reus.Controller
{
    class AuraController : StepController
    {
        private readonly Planet planet;

        public AuraController(Planet planet)
        {
            this.planet = planet;
        }

        protected override void Tick(GameTime gameTime)
        {
            foreach (var aura in planet.Auras.ToArray())
            {
                aura.UpdateAura(gameTime);
            }
        }

        public override float TickRate
        {
            get
            {
                return 0.5f;
            }
        }
    }
}
