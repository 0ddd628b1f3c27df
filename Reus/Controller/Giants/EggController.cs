/*
 * Removes eggs from the planet once the total game time passes each egg's DieTime, checked on each
 * StepController tick.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections.Specialized;
using Reus.Model.Eggs;
using Microsoft.Xna.Framework.Content;
using Reus.Model;

namespace Reus.Controller.Giants {
    class EggController : StepController {
        private int number;
        private readonly Planet planet;

        // Initializes an instance of the EggController class.
        public EggController(Planet planet) {
            this.planet = planet;
            this.planet.Eggs.CollectionChanged += new NotifyCollectionChangedEventHandler(OnEggCollectionChanged);
        }

        private void OnEggCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        }

        // Processes the egg behaviour on each egg.
        protected override void Tick(GameTime gameTime) {
            // Iterates over an array copy so that removing an egg from planet.Eggs inside the loop
            // does not change the collection being enumerated.
            foreach (var egg in this.planet.Eggs.ToArray()) {
                if (gameTime.TotalGameTime > egg.DieTime) {
                    this.planet.Eggs.Remove(egg);
                }
            }
        }

        public override float TickRate {
            get {
                return 1f / 2f;
            }
        }

        /// <summary>
        /// Sums Wealth over every civilization on the planet, giving zero when there are none.
        /// </summary>
        protected float CurrentTotalWealth {
            get {
                return planet.Civilizations.Sum(civ => civ.Wealth); ;
            }
        }

    }
}
