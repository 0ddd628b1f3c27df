/*
 * Moves each aurora every tick and removes it once AuroraLifeTime seconds have passed since its
 * SpawnTime, or once CheckCollision returns true. The ToArray copy allows removal inside the loop.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Settings.Model;
namespace Reus.Controller
{
    internal class AuroraController : StepController
    {
        private readonly Planet planet;

        public Parameters Settings { get { return planet.Parameters; } }

        protected override void Tick(GameTime gameTime)
        {
            foreach (var aurora in planet.Auroras.ToArray())
            {
                aurora.MoveAurora(gameTime);
                // With a lifetime of 10 and a spawn at 50s, the aurora is removed on the first
                // tick where planet.GameTime is at least 60s, after it has already moved that
                // tick.
                if (aurora.SpawnTime + TimeSpan.FromSeconds(Settings.AuroraLifeTime) <= planet.GameTime || aurora.CheckCollision())
                    planet.Auroras.Remove(aurora);
            }
        }

        public override float TickRate
        {
            get
            {
                return 0.05f;
            }
        }

        public AuroraController(Planet planet)
        {
            this.planet = planet;
        }
    }
}
