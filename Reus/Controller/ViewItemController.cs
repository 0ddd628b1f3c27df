/*
 * Calls Update on every view item on the planet each tick and drops the items whose Update returns
 * true.
 */
using System.Linq;

using Microsoft.Xna.Framework;

using Reus.Model;

using QuaviBex.Extensions;

namespace Reus.Controller
{
    internal class ViewItemController : StepController
    {
        private readonly Planet planet;

        public ViewItemController(Planet planet)
        {
            this.planet = planet;
        }

        protected override void Tick(GameTime gameTime)
        {
            // Update runs inside the filter for every item. ToArray forces all updates to finish
            // before any removal, so ViewItems is never changed while it is being enumerated.
            IViewItem[] items =
                planet.ViewItems
                    .Where(v => v.Update(gameTime))
                    .ToArray();

            items.Foreach(v => planet.ViewItems.Remove(v));
        }

        public override float TickRate
        {
            get
            {
                return 0.02f;
            }
        }
    }
}
