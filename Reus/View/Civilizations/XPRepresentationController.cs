/*
 * Spawns bursts of experience icons over a civilization, one burst each time more than 500 ms of
 * game time have built up across ticks. A burst adds one group per stat (population, technology
 * and greed). Each group holds one icon per full ten points plus one, each shifted a little
 * sideways at random. The icons are children of this controller and destroy themselves once they
 * have sunk far enough.
 */
namespace Reus.View.Civilizations
{
    using Microsoft.Xna.Framework;
    using Model.Civilizations;
    using QuaviBex;
    using QuaviBex.Collections;
    using QuaviBex.Game;
    using QuaviBex.Game2D;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Spawns experience representations for a civilization in view.
    /// </summary>
    internal class XPRepresentationController : GameObject, ISynchronousTickable
    {
        /// <summary>The civilization.</summary>
        private Civilization civ;
        private List<XPRepresentation> xpReps;
        private IndexedListNode<ISynchronousTickable> tickerEntry;
        /// <summary>
        /// Game time built up since the last burst.
        /// </summary>
        private TimeSpan previousUpdate;

        /// <summary>
        /// Initializes a new instance of the <see cref="XPRepresentationController"/> class.
        /// </summary>
        /// <param name="civ">The civilization.</param>
        public XPRepresentationController(Civilization civ)
        {
            this.civ = civ;
            this.xpReps = new List<XPRepresentation>();
            this.previousUpdate = new TimeSpan(0);
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            // Tick runs only while this is registered, from load until unload.
            this.tickerEntry = this.Environment.Services.GetService<Ticker>().RegisterTickable(this);
        }

        protected override void OnUnload()
        {
            this.tickerEntry.Remove();

            base.OnUnload();
        }

        public void Tick(GameTime gameTime)
        {
            previousUpdate = previousUpdate.Add(gameTime.ElapsedGameTime);
            if (previousUpdate.TotalMilliseconds > 500)
            {
                Random rnd = new Random();
                // Example: population 37 gives 37 / 10 = 3, plus 1, so 4 icons. A population under
                // 10 still yields one icon.
                int amount = (int)civ.Population / 10;
                amount += 1;
                xpReps.Clear();
                for (int i = 0; i < amount; i++)
                {
                    XPRepresentation rep = new XPRepresentation(civ, XPType.FriPas);
                    // Icons are added to xpReps, which holds only the icons of the latest burst;
                    // they still destroy themselves.
                    xpReps.Add(rep);
                    Children.Add(rep);
                    // A random shift of 0 to 0.02 in horizontal surface position spreads the icons
                    // apart.
                    rep.Location.HorizontalPosition = rep.Location.HorizontalPosition + (float)rnd.NextDouble() / 50;
                }

                amount = (int)civ.Technology / 10;
                amount += 1;
                for (int i = 0; i < amount; i++)
                {
                    XPRepresentation rep = new XPRepresentation(civ, XPType.VigPro);
                    xpReps.Add(rep);
                    Children.Add(rep);
                    rep.Location.HorizontalPosition = rep.Location.HorizontalPosition + (float)rnd.NextDouble() / 50;
                }

                // Greed is divided before the int cast, unlike the two stats above; for 25 both
                // orders give 2, and so 3 icons.
                amount = (int)(civ.Greed/10);
                amount += 1;
                for (int i = 0; i < amount; i++)
                {
                    XPRepresentation rep = new XPRepresentation(civ, XPType.IndDis);
                    xpReps.Add(rep);
                    Children.Add(rep);
                    rep.Location.HorizontalPosition = rep.Location.HorizontalPosition + (float)rnd.NextDouble() / 50;
                }

                // Reset to zero rather than reduced by 500 ms, so time past the threshold is
                // dropped and bursts come more than 500 ms apart.
                previousUpdate = new TimeSpan(0);
            }
        }
    }
}
