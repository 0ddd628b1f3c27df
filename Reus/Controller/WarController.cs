/*
 * Hooks every war on the planet: its unit deaths, and the destruction of both of its participants.
 * This covers wars present at construction and wars added later, and the hooks are detached when a
 * war is removed. When a participant is destroyed, all its wars end, with war marks and, in
 * offensive wars, spoils going to the other side. Unit deaths end defensive wars at once and
 * offensive wars only when all units are dying. Each tick discards expired truces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Wars;
using Reus.Settings.Model;
using QuaviBex.Extensions;

namespace Reus.Controller
{
    public class WarController : StepController
    {
        private readonly WarCollection wars;
        private readonly CivilizationCollection civilizations;
        private readonly Planet planet;

        public override float TickRate
        {
            get
            {
                return 0.5f;
            }
        }

        public WarController(Planet planet)
        {
            this.planet = planet;

            wars = planet.Wars;
            civilizations = planet.Civilizations;

            // The WarAdded handler is attached only below, so wars that already exist are hooked
            // here directly.
            foreach (var war in planet.Wars)
            {
                AddWar(war);
            }

            wars.WarAdded += OnWarAdded;
            wars.WarRemoved += OnWarRemoved;
        }

        /// <summary>
        /// Detaches exactly the three handlers AddWar attached, so a removed war raises no further
        /// callbacks here.
        /// </summary>
        private void OnWarRemoved(object sender, WarEventArgs e)
        {
            e.War.UnitDied -= OnUnitDied;
            e.War.Defender.Destroyed -= OnParticipantDestroyed;
            e.War.Offender.Destroyed -= OnParticipantDestroyed;            
        }

        private void OnWarAdded(object sender, WarEventArgs e)
        {
            AddWar(e.War);
        }

        private void AddWar(War war)
        {
            war.UnitDied += OnUnitDied;
            war.Defender.Destroyed += OnParticipantDestroyed;
            war.Offender.Destroyed += OnParticipantDestroyed;
        }

        private void OnParticipantDestroyed(object sender, EventArgs e)
        {
            var destroyedParticipant = (Civilization)sender;

            // Iterates a copy, because the loop removes wars while it walks the participant's
            // list.
            foreach (var war in destroyedParticipant.Wars.ToList())
            {
                // In a defensive war, whichever side was destroyed, the offender gets a mark
                // against the defender and no spoils are given.
                if (war.IsDefensive)
                {
                    war.Offender.AddWarMark(war.Defender);
                }
                else
                {
                    var otherParticipant = war.OtherCivilization(destroyedParticipant);

                    otherParticipant.ReceiveWarSpoils(destroyedParticipant);
                    otherParticipant.AddWarMark(destroyedParticipant);
                }

                wars.Remove(war);
            }
        }

        private void OnUnitDied(object sender, UnitDiedEventArs e)
        {
            var war = (War)sender;

            if (war.IsDefensive)
            {
                war.Defender.AddWarMark(war.Offender);
                wars.Remove(war);
            }
            else
            {
                // For example, with three units, the first two deaths keep the war going and the
                // third removes it.
                var allOffenderUnitsDead = war.MilitaryUnits.All(u => u.Dying);
                
                if (allOffenderUnitsDead)
                {
                    wars.Remove(war);
                }
            }
        }

        protected override void Tick(GameTime gameTime)
        {
            foreach (var c in civilizations)
            {
                c.Truces.RemoveAll(IsTruceOver);
            }
        }

        /// <summary>
        /// A truce ends once the planet's game time reaches its stored end time, or as soon as the
        /// other civilization is ruined.
        /// </summary>
        private bool IsTruceOver(KeyValuePair<Civilization, TimeSpan> truce)
        {
            return truce.Value <= planet.GameTime || truce.Key.Ruined;
        }
    }
}
