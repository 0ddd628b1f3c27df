/*
 * Decides when a civilization starts and stops hunting giants. Each tick it decays giant hate once
 * per accumulated minute and counts down the post-penalty cooldown. A hunt starts when
 * irresponsibility passes a randomized threshold while at peace, or when hate exceeds its
 * threshold. While hunting, it offers every giant, nearest first, to AttackGiant, which sends a
 * military guy only if no GiantAttackTask is present. The hunt ends when the Penalty bar, drained
 * as military units die, reaches zero; this resets the civilization's stats and starts the
 * cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Giants;
using Reus.Settings.Model;

using QuaviBex;
using QuaviBex.Extensions;

using Civilization = Reus.Model.Civilizations.Civilization;

namespace Reus.Controller.Civilizations.Policies {
    public class GiantHuntingPolicy : AbstractPolicy {
        private readonly GiantHuntingParameters parameters;

        private float timer;

        public GiantHuntingPolicy(Model.Civilizations.Civilization model)
            : base(model) {
                parameters = model.Parameters.GiantHunting;
                timer = 0;
                // GiantTolerance adds a random amount to the irresponsibility threshold and is
                // rerolled after each hunt.
                Civilization.GiantTolerance = RandomHelper.NextFloat(parameters.IrresponsibilityThresholdExtra);
            }

        protected override void Tick(GameTime gameTime) {
            timer += (float) gameTime.ElapsedGameTime.TotalSeconds;
            // Subtracting 60 keeps the leftover time; hate is clamped at zero, e.g. hate 3 with
            // HateLoss 5 becomes 0.
            if (timer >= 60) {
                float newHate = Civilization.GiantHate - parameters.HateLoss;
                timer -= 60;
                Civilization.GiantHate = Math.Max(0, newHate);
            }
            Civilization.PenalizedCooldown = MathHelper.Max(0, Civilization.PenalizedCooldown - (float)gameTime.ElapsedGameTime.TotalSeconds);
            // No new hunt can start during the penalty cooldown or in tutorial mode.
            if (!Civilization.IsGiantHunting && Civilization.PenalizedCooldown <= 0 && Civilization.Planet.GameMode != GameMode.Tutorial) {
                if ((Civilization.Irresponsibility >= parameters.IrresponsibilityThresholdMin + Civilization.GiantTolerance
                    && !Civilization.Planet.Wars[Civilization].Any()) 
                    || Civilization.GiantHate > parameters.HateThreshold) {
                    Civilization.IsGiantHunting = true;
                    // The bar size is base + irresponsibility × scalar + modifier × the largest of
                    // population, wealth and technology. For example, 10 + 2×5 + 0.5×max(20,30,10)
                    // = 35. MaxPenalty records this starting size.
                    Civilization.Penalty = (parameters.PenaltyBarBase
                        + Civilization.Irresponsibility*parameters.PenaltyBarScalar
                        + parameters.PenaltyBarStatModifier*new[] { Civilization.Population, Civilization.Wealth, Civilization.Technology }.Max());
                    Civilization.MaxPenalty = Civilization.Penalty;
                }
            }
            if(Civilization.IsGiantHunting) {
                var giants = new List<KeyValuePair<float, Giant>>();
                foreach (var giant in Civilization.Planet.Giants) {
                    float dist = Civilization.GetDistance(giant.Position);
                    giants.Add(new KeyValuePair<float, Giant>(dist, giant));
                }
                if (giants.Any()) {
                    // Giants are sorted by ascending distance, so the nearest is offered to
                    // AttackGiant first.
                    giants.OrderBy(l => l.Key).Foreach(AttackGiant);
                }
                if (Civilization.Penalty <= 0) {
                    var text = L.Get(LK.Notification_PenalizedForGiantHunting_Text, Civilization.Name);
                    Game.Notify(NotificationType.NewGiantHunter, Civilization.Center, text, text);
                    // Ending the hunt zeroes the bar and the starting values of apathy, greed and
                    // toxicity. It also rerolls the tolerance and stops every running
                    // GiantAttackTask.
                    Civilization.PenalizedCooldown = parameters.PenaltyCooldown;
                    Civilization.Penalty = 0;
                    Civilization.Apathy.InitialValue = 0;
                    Civilization.Greed.InitialValue = 0;
                    Civilization.Toxicity.InitialValue = 0;
                    Civilization.IsGiantHunting = false;
                    Civilization.GiantTolerance = RandomHelper.NextFloat(parameters.IrresponsibilityThresholdExtra);
                    Civilization.TaskList.OfType<GiantAttackTask>().Foreach(t => t.StopHunting());
                }
            }
        }

        private void AttackGiant(KeyValuePair<float, Giant> distGiant) {
            if (!Civilization.TaskList.Any(t => t is GiantAttackTask)) {
                Civilization.SendMilitaryGuy(new GiantAttackTask((GiantAttackTaskSettings)TaskReflectory.Instance[typeof(GiantAttackTask)], distGiant.Value, true));
            }
        }

        public override float TickRate { get { return 1; } }

        public override float UpdateDrift() {
            // Drift rises with irresponsibility on top of a fixed 0.2.
            return Drift = Civilization.Irresponsibility + 0.2f;
        }
    }
}
