/*
 * Runs a civilization's war behaviour. Two nested scanners look left and right for the nearest
 * reachable civilization, and the side with the higher inverse-gap score becomes the war target
 * unless it is overridden. Each tick then does three things in order. It throws spears at nearby
 * enemy fighters in wars where this civilization has no fighting unit. It requests a new war when
 * at peace and irresponsible enough. It sends one military guy per offensive war. Update also
 * advances the civilization's spears after the base update on every call.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Giants;
using Reus.Settings.Model;

using QuaviBex;
using QuaviBex.Extensions;

using Civilization = Reus.Model.Civilizations.Civilization;

namespace Reus.Controller.Civilizations.Policies {
    public class WarPolicy : AbstractPolicy {
        private readonly WarParameters parameters;

        private float warThresholdModifier;

        private readonly TargetedWarPolicy leftCommander;
        private readonly TargetedWarPolicy rightCommander;

        private TimeSpan lastSpearTime;

        public WarPolicy(Model.Civilizations.Civilization model)
            : base(model) {
            parameters = model.Parameters.War;
            // Per-civilization random addition to the war threshold, fixed at construction.
            warThresholdModifier = RandomHelper.NextFloat() * parameters.WarApathyThresholdPlus;
            leftCommander = new TargetedWarPolicy(true, model);
            rightCommander = new TargetedWarPolicy(false, model);
        }

        protected override void Tick(GameTime gameTime) {
            if (!Civilization.WarTargetOverriden) {
                float leftJuice = leftCommander.Update();
                float rightJuice = rightCommander.Update();
                // Ties go to the right-hand candidate.
                Civilization.WarTargetCivilization = rightJuice >= leftJuice ? rightCommander.ClosestCiv : leftCommander.ClosestCiv;
            }
            AttackEngagingArmies(gameTime);
            StartWars();
            SendArmies();
        }

        private void AttackEngagingArmies(GameTime gameTime) {
            // Only wars where this civilization has no fighting unit count. The range is
            // CivDefenseRange patches as a fraction of the planet, e.g. 5 of 100 patches gives
            // 0.05.
            foreach (var war in Civilization.Planet.Wars[Civilization].Where(w => w.GetFightingUnit(Civilization) == null)) {
                var enemy = war.GetFightingUnit(war.OtherCivilization(Civilization));
                if (enemy != null && Civilization.GetDistance(enemy.Position.X) < parameters.CivDefenseRange / Planet.PlanetPatchCount) {
                    // hit hem
                    var spear = new SpearInfo {
                        Status = SpearStatus.Throwing,
                        TimeToUpdate = Civilization.Planet.GameTime + TimeSpan.FromSeconds(0.5),
                        Damage = (float)(gameTime.ElapsedGameTime.TotalSeconds * (Civilization.HP / Civilization.MaxHP) * (parameters.DamageBase+parameters.DamageModifier*Civilization.CivilizationDefenseStrength))
                    };
                    // Picks a random member of the enemy's group, or the enemy itself when the
                    // group is empty.
                    spear.TargetGuy = enemy.Group.Any() ? enemy.Group.Shuffle(RandomHelper.Random).First() : enemy;
                    Civilization.Spears.AddSpear(spear);
                    lastSpearTime = Civilization.Planet.GameTime;
                    Civilization.Spears.ThrowSpearAt(spear.TargetGuy.Position, null);
                }
            }
        }

        private void StartWars() {
            // Wars start only when at peace, and each war mark lowers the threshold, e.g. 5 + 0.8
            // − 2 × 0.5 = 4.8.
            if (!Civilization.Planet.Wars[Civilization].Any()
                && Civilization.Irresponsibility >=
                parameters.WarApathyThreshold + warThresholdModifier - Civilization.WarMarks.Count * parameters.WarMarkerWarPenalty) {
                if (Civilization.WarTargetCivilization != null
                    && !Civilization.Truces.Any(t => t.Key == Civilization.WarTargetCivilization)
                    && Civilization.Army >= 1 && !Civilization.MilitaryUnits.Any()) {
                    StartWarWith(Civilization.WarTargetCivilization);
                }
            }
        }

        private void StartWarWith(Model.Civilizations.Civilization enemy) {
            // The war is flagged defensive when the enemy is itself irresponsible past the
            // threshold.
            bool defensive = enemy.Irresponsibility >= parameters.WarDefensiveIrresponsibleThreshold;
            Civilization.Planet.Wars.RequestWar(Civilization, enemy, true, defensive, Model.Civilizations.NameGeneration.NameGenerator.GetName(ModelSettings.Instance.WarRuleset));
        }

        private void SendArmies() {
            foreach (var war in Civilization.Planet.Wars[Civilization].Where(w=>w.IsOffensive(Civilization))) {
                // SentUnit is set after sending, so each offensive war gets at most one unit from
                // this civilization.
                if (!war.SentUnit[this.Civilization] && this.Civilization.Army >= 1) {
                    var task = new WarTask(this.Civilization.Planet, (WarTaskSettings)TaskReflectory.Instance[typeof(WarTask)], war);
                    this.Civilization.SendMilitaryGuy(task);
                    task.War.SentUnit[this.Civilization] = true;
                }
            }
        }

        public override float TickRate { get { return 0.5f; } }

        public override float UpdateDrift() {
            if (Civilization.WarTargetCivilization == null) {
                Drift = 0;
            }
            else {
                Drift = Civilization.Irresponsibility + 0.1f;
            }
            return Drift;
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
            Civilization.Spears.UpdateSpears();
        }

        private class TargetedWarPolicy {
            private readonly int sign;
            private readonly Model.Civilizations.Civilization civilization;

            public Model.Civilizations.Civilization ClosestCiv { get; private set; }

            public TargetedWarPolicy(bool left, Model.Civilizations.Civilization civilization) {
                sign = left ? 1 : -1;
                this.civilization = civilization;
            }

            internal float Update() {
                // Starting at the patch count lets any closer civilization win. Only civilizations
                // under half the planet away qualify, and the gap shrinks by both facing reach
                // spans, e.g. centers 30 apart with spans 4 and 6 give 20.
                int minDist = civilization.Planet.PlanetPatchCount;
                ClosestCiv = null;
                foreach (var other in civilization.Planet.Civilizations) {
                    if (other != civilization) {
                        int dist = Math.Abs(civilization.GetSignedDistance(other.Center.Index));
                        dist -= sign == 1
                            ? civilization.ReachLeft.Span + other.ReachRight.Span
                            : civilization.ReachRight.Span + other.ReachLeft.Span;
                        if (dist < minDist && dist < other.Planet.PlanetPatchCount / 2) {
                            minDist = dist;
                            ClosestCiv = other;
                        }
                    }
                }
                return ComputeJuice(minDist);
            }

            private float ComputeJuice(float minDist) {
                // Score is the inverse gap, e.g. a gap of 20 gives 0.05.
                return 1f / minDist;
            }
        }
    }
}
