/*
 * Removes each boulder from the planet once planet game time reaches its DieTime, checked every
 * tick. The list is copied first so removal inside the loop is allowed.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Settings.Model;

namespace Reus.Controller
{
    internal class BoulderController : StepController
    {
        private readonly Planet planet;

        #region Properties
        public Parameters Settings { get { return planet.Parameters; } }
        #endregion

        protected override void Tick(GameTime gameTime)
        {
            foreach (var boulder in planet.Boulders.ToArray())
            {
                // A boulder with a DieTime of 20s stays until the first tick at or after 20s runs.
                if (planet.GameTime >= boulder.DieTime)
                    planet.Boulders.Remove(boulder);
            }
        }

        public override float TickRate
        {
            get
            {
                return 0.5f;
            }
        }

        public BoulderController(Planet planet)
        {
            this.planet = planet;
        }
    }
}
