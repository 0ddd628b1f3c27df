/*
 * Sorts a civilization into NotEnough, Patrolling, Struggling or Panic each tick by comparing
 * TotalDanger with DangerAcceptance and DangerPatrollingLevel, and by checking whether any army or
 * military unit exists. Struggling and Panic add penalty over time and may send a military guy
 * against the most dangerous special asset within reach 2. Panic with no army also damages the
 * civilization. Every change of DangerState triggers a handler that swaps the growth multipliers
 * and the irresponsibility range modifiers. UpdateDrift grows with the number of flora in reach
 * whose definition name contains "Ingenius".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Localization;
using RandomHelper = QuaviBex.RandomHelper;

namespace Reus.Controller.Civilizations.Policies
{
    public class DangerPolicy : AbstractPolicy
    {
        #region Growth

        /// <summary>
        /// These three fields are replaced with new instances on a state change. Each is removed by
        /// reference before it is replaced, so only one of each is ever applied.
        /// </summary>
        private MultiplierValueChainModifier popGrowth = new MultiplierValueChainModifier(0f, ValueChainModifierPriority.RuleMul);
        private MultiplierValueChainModifier techGrowth = new MultiplierValueChainModifier(0f, ValueChainModifierPriority.RuleMul);
        private MultiplierValueChainModifier wealthGrowth = new MultiplierValueChainModifier(0f, ValueChainModifierPriority.RuleMul);

        #endregion

        public DangerPolicy(Civilization model) : base(model)
        {
            model.PropertyChanged[CivilizationProperties.DangerState] += OnDangerStateChanged;
        }

        protected override void Tick(GameTime gameTime)
        {
            // Both thresholds flooring to -1, meaning both lie in [-1, 0), switches danger
            // handling off and leaves DangerState unchanged. For example, -0.5 floors to -1.
            if (Math.Floor(Civilization.DangerAcceptance) == -1 && Math.Floor(Civilization.DangerPatrollingLevel) == -1)
            {
                return;
            }

            var danger = Civilization.TotalDanger;

            // The comparisons are strict. With acceptance 2 and patrolling 5, danger 3 gives
            // Patrolling; danger 6 with Army 0.4 and no units gives floor 0 plus 0, so Panic;
            // danger exactly 5 falls through to NotEnough.
            if (danger > Civilization.DangerAcceptance && danger < Civilization.DangerPatrollingLevel)
            {
                UpdatePatrolling(gameTime);
            }
            else if (danger > Civilization.DangerPatrollingLevel && Math.Floor(Civilization.Army) + Civilization.MilitaryUnits.Count() > 0)
            {
                UpdateStruggling(gameTime);
            }
            else if (danger > Civilization.DangerPatrollingLevel)
            {
                UpdatePanic(gameTime);
            }
            else
            {
                Civilization.DangerState = CivilizationDangerStates.NotEnough;
            }
        }

        #region Danger logic

        #region State steps

        private void UpdatePatrolling(GameTime gameTime)
        {
            Civilization.DangerState = CivilizationDangerStates.Patrolling;

            // A zero PatrolTime means it has not been set. The first tick in Patrolling stamps it,
            // and only SendPatroll resets it.
            if (PatrolTime == TimeSpan.Zero)
            {
                PatrolTime = new TimeSpan(gameTime.TotalGameTime.Ticks);
            }
        }

        private void UpdateStruggling(GameTime gameTime)
        {
            Civilization.DangerState = CivilizationDangerStates.Struggling;

            // Penalty grows in proportion to elapsed game seconds for as long as the state lasts.
            Civilization.Penalty += ModelSettings.Instance.CivParams.Danger.StrugglingPenaltyGain * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A threshold of 0 means sending depends only on no AttackDangerTask existing yet and
            // on Army being at least 1.
            SendPatroll(gameTime.TotalGameTime, PatrolTime, 0.0);
        }

        private void UpdatePanic(GameTime gameTime)
        {
            // The notification fires only when entering Panic from another state, not on every
            // tick spent in Panic.
            if (Civilization.DangerState != CivilizationDangerStates.Panic)
            {
                Game.Notify(NotificationType.CivilizationCommand, Civilization.Center, L.Get(LK.NotificationCivilizationDangerPanic, Civilization.Name),
                             L.Get(LK.NotificationCivilizationDangerPanicDetails));
            }

            Civilization.DangerState = CivilizationDangerStates.Panic;

            if (PanicTime == TimeSpan.Zero)
            {
                PanicTime = new TimeSpan(gameTime.TotalGameTime.Ticks);
            }

            if (Math.Floor(Civilization.Army) + Civilization.MilitaryUnits.Count() > 0)
            {
                Civilization.DangerState = CivilizationDangerStates.Patrolling;
            }
            else
            {
                // Damage is a percentage of MaxHP per second. At 5 percent, MaxHP 200 and 0.5 s
                // elapsed, this is 5 / 100 * 200 * 0.5 = 5 HP.
                Civilization.Hurt(ModelSettings.Instance.CivParams.Danger.DangerStrugglingDamagePercentagePerSecond / 100 * Civilization.MaxHP *
                                   (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            Civilization.Penalty += ModelSettings.Instance.CivParams.Danger.StrugglingPenaltyGain * (float)gameTime.ElapsedGameTime.TotalSeconds;
            SendPatroll(gameTime.TotalGameTime, PatrolTime, 0.0);
        }

        #endregion

        #region Patrolling
        private void SendPatroll(TimeSpan currentGameTime, TimeSpan patrolTime, double patrolTimeThreshold)
        {
            // At most one AttackDangerTask exists at a time, because a new one is sent only when
            // none is in the task list.
            if ((currentGameTime - patrolTime).TotalSeconds >= patrolTimeThreshold && Civilization.TaskList.OfType<AttackDangerTask>().FirstOrDefault() == null && Civilization.Army >= 1)
            {
                // Targets the special asset with the highest Danger value among the patches
                // returned by GetReach(2).
                Civilization.SendMilitaryGuy(new AttackDangerTask(Civilization.GetReach(2).Select(p => p.SpecialAsset).NotNull().ArgMax(a => a.Danger.Value)));
                // The reset lets the next Patrolling tick restamp the patrol start time.
                PatrolTime = TimeSpan.Zero;
            }
        }
        #endregion

        private void OnDangerStateChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
        {
            // Both modifier sets are removed first, so a state change never stacks them. The
            // irresponsibility modifiers come back for any state except NotEnough. The growth
            // multipliers come back only as 0.5 in Struggling and 0 in Panic; Patrolling adds
            // none.
            RemoveGrowthValues();
            RemoveIrresponsibilityGrowthValues();

            if (Civilization.DangerState != CivilizationDangerStates.NotEnough)
            {
                AddIrresponsibilityGrowthValues();
            }

            if (Civilization.DangerState == CivilizationDangerStates.Struggling)
            {
                popGrowth = new MultiplierValueChainModifier(0.5f, ValueChainModifierPriority.RuleMul);
                techGrowth = new MultiplierValueChainModifier(0.5f, ValueChainModifierPriority.RuleMul);
                wealthGrowth = new MultiplierValueChainModifier(0.5f, ValueChainModifierPriority.RuleMul);
                AddGrowthValues();
            }

            if (Civilization.DangerState == CivilizationDangerStates.Panic)
            {
                popGrowth = new MultiplierValueChainModifier(0.0f, ValueChainModifierPriority.RuleMul);
                techGrowth = new MultiplierValueChainModifier(0.0f, ValueChainModifierPriority.RuleMul);
                wealthGrowth = new MultiplierValueChainModifier(0.0f, ValueChainModifierPriority.RuleMul);
                AddGrowthValues();
            }
        }

        private void RemoveGrowthValues()
        {
            Civilization.PopulationGrowth.Remove(popGrowth);
            Civilization.TechnologyGrowth.Remove(techGrowth);
            Civilization.WealthGrowth.Remove(wealthGrowth);
        }

        private void RemoveIrresponsibilityGrowthValues()
        {
            Civilization.GreedGrowth.Remove(greedGrowthModifier);
            Civilization.ApathyGrowth.Remove(apathyGrowthModifier);
            Civilization.ToxicityGrowth.Remove(toxicityGrowthModifier);
        }

        private void AddGrowthValues()
        {
            Civilization.PopulationGrowth.Add(popGrowth);
            Civilization.TechnologyGrowth.Add(techGrowth);
            Civilization.WealthGrowth.Add(wealthGrowth);
        }

        /// <summary>
        /// These modifiers are built with bounds of negative infinity and 0. The same readonly
        /// instances are added and removed each time, so Remove takes out exactly what Add put in.
        /// </summary>
        private readonly RangeValueChainModifier apathyGrowthModifier = new RangeValueChainModifier(float.NegativeInfinity, 0.0f);
        private readonly RangeValueChainModifier toxicityGrowthModifier = new RangeValueChainModifier(float.NegativeInfinity, 0.0f);
        private readonly RangeValueChainModifier greedGrowthModifier = new RangeValueChainModifier(float.NegativeInfinity, 0.0f);

        private void AddIrresponsibilityGrowthValues()
        {
            Civilization.ApathyGrowth.Add(apathyGrowthModifier);
            Civilization.GreedGrowth.Add(greedGrowthModifier);
            Civilization.ToxicityGrowth.Add(toxicityGrowthModifier);
        }

        #endregion

        #region Times

        private System.TimeSpan PatrolTime = System.TimeSpan.Zero;
        private System.TimeSpan PanicTime = System.TimeSpan.Zero;

        #endregion

        public override float TickRate
        {
            get { return 1.0f; }
        }

        public override float UpdateDrift()
        {
            float totalDanger = 0;
            Civilization.Reach.Foreach(p => totalDanger += p.Slots.Flora.Count(flora => flora.Definition.Name.Contains("Ingenius")));
            // Drift rises toward 1 with the count n of matching flora: n = 0 gives 0, n = 1 gives
            // 0.5, and n = 3 gives 0.75.
            return Drift = 1f - 1f / (1f + totalDanger);
        }
    }
}
