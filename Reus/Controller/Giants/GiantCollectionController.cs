/*
 * Keeps one GiantController for each Giant in the planet's Giants collection, in step with that
 * collection, and forwards each Update to all of them. The constructor subscribes to
 * CollectionChanged before creating controllers for the giants already present. Removed giants are
 * matched back to their controller by reference through GetController. Enumerating this class
 * yields the controllers in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using Microsoft.Xna.Framework;
using System.Collections.Specialized;
using Reus.Model.Giants;
using Reus.Actions;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller.Giants {
    public class GiantCollectionController : IController, IEnumerable<GiantController> {

        private readonly Planet planet;
        private readonly List<GiantController> giants;
        private readonly UserActionPump actionPump;

        public GiantCollectionController(Planet planet, UserActionPump actionPump) {
            this.planet = planet;
            this.actionPump = actionPump;
            this.giants = new List<GiantController>();

            this.planet.Giants.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnGiantCollectionChanged);
            this.planet.Giants.Foreach(this.OnGiantAdded);
        }

        /// <summary>
        /// One change event can carry both old and new items, as a replace does, so removals are
        /// handled before additions.
        /// </summary>
        private void OnGiantCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.OldItems != null) {
                e.OldItems.OfType<Giant>().Foreach(this.OnGiantRemoved);
            }

            if (e.NewItems != null) {
                e.NewItems.OfType<Giant>().Foreach(this.OnGiantAdded);
            }
        }

        private void OnGiantRemoved(Giant giant) {
            var controller = this.GetController(giant);

            // A removed giant with no controller means the list and the model are out of step, so
            // this throws rather than ignoring it.
            if (controller == null) {
                throw new ArgumentException("The giant that was removed from the model does not have a corresponding controller.");
            }

            this.giants.Remove(controller);
        }

        private void OnGiantAdded(Giant giant) {
            this.giants.Add(new GiantController(this.planet, giant, this.actionPump));
        }

        public void Update(GameTime gameTime) {
            this.giants.ForEach(g => g.Update(gameTime));
        }

        public GiantController GetController(Giant giant) {
            return this.giants.FirstOrDefault(g => g.Giant == giant);
        }

        public IEnumerator<GiantController> GetEnumerator() {
            return this.giants.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }
    }
}
