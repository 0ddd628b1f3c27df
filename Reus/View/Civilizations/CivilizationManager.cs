/*
 * Keeps one view object per civilization on the planet, in step with the planet's civilization
 * collection. The constructor subscribes to the add and remove events and then builds
 * representations for civilizations that already exist. Adding creates a
 * CivilizationRepresentation, stores it and initializes it with the environment. Removing finds
 * the representation by its model, drops it from the list and starts its fade.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex.Extensions;
using QuaviBex.Game;

namespace Reus.View.Civilizations
{
    internal class CivilizationManager
    {
        readonly List<CivilizationRepresentation> civilizations = new List<CivilizationRepresentation>();
        readonly GameEnvironment environment;
        readonly Planet planet;

        public CivilizationManager(Planet planet, GameEnvironment environment)
        {
            this.planet = planet;
            this.environment = environment;

            // The handlers are attached before the initial sweep, so a civilization added after
            // construction arrives through the event instead.
            planet.Civilizations.CivilizationAdded += (s, c) => AddCivilization(c.Civilization);
            planet.Civilizations.CivilizationRemoved += (s, c) => RemoveCivilization(c.Civilization);

            // Initialize the manager with any civilizations that were created already
            planet.Civilizations.Foreach(AddCivilization);
        }

        private void AddCivilization(Civilization model)
        {
            // Create a civilization representation for the civilization
            // This will automatically create representations for the guys and junk
            var rep = new CivilizationRepresentation(model, environment);
            civilizations.Add(rep);
            rep.Initialize(environment);
        }

        private void RemoveCivilization(Civilization model)
        {
            // The representation is found by comparing its Model with the removed civilization.
            var rep = civilizations.FirstOrDefault(g => g.Model == model);
            if (rep == null)
            {
                // Removing a civilization that has no representation throws rather than being
                // ignored.
                throw new ArgumentException("Trying to remove a civilization that was never added to the view");
            }

            civilizations.Remove(rep);
            // FadeAway destroys the representation itself once its root fade finishes, so the
            // manager only has to forget it here.
            rep.FadeAway();
        }
    }
}
