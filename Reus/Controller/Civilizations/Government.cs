/*
 * Keeps one CivilizationControl bundle per civilization on the planet, tracking the planet's add
 * and remove events, and drives all of them from one Update. Each frame the nomad controller
 * updates first. Then every civilization's Growth, Humanity, Policy, Foreman and
 * MentalStateController update in that fixed order. A civilization found Ruined during the update
 * is torn down: its patches lose their owner, and it is dropped from both the controller list and
 * the planet.
 */
using System.Collections.Generic;
using Reus.Controller.Civilizations.High_Level;
using Reus.Controller.Civilizations.Policies;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework;

namespace Reus.Controller.Civilizations
{
    class Government : IController
    {
        private readonly CivilizationParameters parameters;

        public Government(Planet planet)
        {
            parameters = ModelSettings.Instance.CivParams;

            // The handlers are attached before the existing civilizations are added, so a
            // civilization added later gets its controllers from the event.
            planet.Civilizations.CivilizationAdded += (s, c) => AddCivilization(c.Civilization);
            planet.Civilizations.CivilizationRemoved += (s, c) => RemoveCivilization(c.Civilization);
            Planet = planet;

            NomadController = new NomadController(Planet, parameters.Nomad);

            // add initial civs
            planet.Civilizations.Foreach(AddCivilization);
        }

        public Planet Planet { get; set; }
        public NomadController NomadController { get; set; }

        public void Update(GameTime gameTime)
        {
            NomadController.Update(gameTime);

            // The count is read on every pass because DestroyCivilization shrinks the list during
            // the loop.
            for (var i = 0; i < civilizationControllers.Count; i++)
            {
                if (!UpdateCivilization(civilizationControllers[i], gameTime))
                {
                    // When a ruined civilization is removed, the next one shifts into index i.
                    // Stepping back means it is not skipped.
                    i--;
                }
            }
        }

        private void RemoveCivilization(Civilization civilization)
        {
            // If no controller matches, Find returns null and List.Remove(null) just returns
            // false.
            civilizationControllers.Remove(civilizationControllers.Find(cc => cc.Civilization == civilization));
        }

        private void AddCivilization(Civilization civilization)
        {
            var civController = new CivilizationControl
            {
                Civilization = civilization,
                Policy = new CivilizationPolicy(civilization),
                Foreman = new Foreman(civilization),
            };

            // Each civilization gets its own instance of each of these eleven policies, all built
            // around the same Civilization model.
            civController.Policy.AddPolicy(new GarbagePolicy(civilization));
            civController.Policy.AddPolicy(new HousingPolicy(civilization));
            civController.Policy.AddPolicy(new FloraPolicy(civilization));
            civController.Policy.AddPolicy(new GiantHuntingPolicy(civilization));
            civController.Policy.AddPolicy(new WarPolicy(civilization));
            civController.Policy.AddPolicy(new DangerPolicy(civilization));
            civController.Policy.AddPolicy(new HappeningPolicy(civilization));
            civController.Policy.AddPolicy(new CollectPolicy(civilization));
            civController.Policy.AddPolicy(new IdlePolicy(civilization));
            civController.Policy.AddPolicy(new AskGiantPolicy(civilization));
            civController.Policy.AddPolicy(new PanicPolicy(civilization));

            civController.Humanity = new Humanity(civilization);
            civController.MentalStateController = new MentalStateController(civilization);
            civController.Growth = new Growth(civilization);
            civilizationControllers.Add(civController);
        }

        private bool UpdateCivilization(CivilizationControl civControl, GameTime gameTime)
        {
            if (civControl.Civilization.Ruined)
            {
                DestroyCivilization(civControl);
                return false;
            }

            // Policy updates before Foreman within each frame.
            civControl.Growth.Update(gameTime);
            civControl.Humanity.Update(gameTime);
            civControl.Policy.Update(gameTime);
            civControl.Foreman.Update(gameTime);
            civControl.MentalStateController.Update(gameTime);
            return true;
        }

        private void DestroyCivilization(CivilizationControl civControl)
        {
            // Patch ownership is released before the civilization is removed, so no patch keeps an
            // owner that no longer exists.
            civControl.Civilization.Reach.Foreach(p => p.Owner = null);
            civilizationControllers.Remove(civControl);
            Planet.Civilizations.Remove(civControl.Civilization);
        }

        /// <summary>
        /// This list is changed by the planet's add and remove events and by DestroyCivilization
        /// while Update is running.
        /// </summary>
        private readonly List<CivilizationControl> civilizationControllers = new List<CivilizationControl>();
    }
}
