/*
 * Runs spear throws on the planet's game clock. Spears wait in a queue sorted by due time.
 * UpdateSpears takes each due spear: a held one is launched and put back, due SpearDuration later;
 * one already in the air deals its hit and raises its landed event. ThrowSpearAt only records the
 * target and raises SpearThrown, leaving the queue alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model.Giants;

namespace Reus.Model.Civilizations
{
    public class SpearThrowingElement
    {
        #region ThrowSpear

        public delegate void ThrowSpearEventHandler(object sender, ThrowSpearEventArgs e);

        public event ThrowSpearEventHandler SpearThrown;

        protected const float SpearDuration = 1.2f;

        public void OnSpearThrown(ThrowSpearEventArgs e)
        {
            ThrowSpearEventHandler handler = SpearThrown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public Vector2 AttackedTarget { get; private set; }

        public void ThrowSpearAt(Vector2 loc, Giant giant = null)
        {
            this.AttackedTarget = loc;
            var args = new ThrowSpearEventArgs {Duration = SpearDuration, Giant = giant};

            OnSpearThrown(args);
        }

        #endregion

        private readonly Planet planet;
        private readonly SpearQueue spearQueue;

        public SpearThrowingElement(Planet planet)
        {
            this.planet = planet;
            this.spearQueue = new SpearQueue();
        }

        public void UpdateSpears()
        {
            // Several steps can run in one call. A held spear due at 10 s, with the clock at 12 s,
            // launches, is requeued for 11.2 s and lands in the same loop.
            while (this.spearQueue.Any() && this.spearQueue.First().TimeToUpdate <= this.planet.GameTime)
            {
                var spear = this.spearQueue.First();

                // The spear is removed before it is handled, so a status other than Held or InAir
                // drops it from the queue.
                this.spearQueue.RemoveAt(0);

                switch (spear.Status)
                {
                    case SpearStatus.Held:
                        spear.OnSpearLaunched(EventArgs.Empty);

                        spear.Thrower.SetAnimationState(spear.Thrower.IdleAnimationName, 0);

                        spear.Status = SpearStatus.InAir;
                        // Scheduled from the old due time rather than the current clock, so a late
                        // update does not lengthen the flight.
                        spear.TimeToUpdate += TimeSpan.FromSeconds(SpearDuration);
                        this.spearQueue.AddSpear(spear);
                        break;

                    case SpearStatus.InAir:
                        this.SpearHit(spear);
                        spear.OnSpearLanded(EventArgs.Empty);
                        break;
                }
            }
        }

        public void SpearHit(SpearInfo spear)
        {
            // Only the first target that is set takes the hit, checked in the order asset, guy,
            // civilization, giant.
            if (spear.TargetAsset != null)
                spear.TargetAsset.Hurt(spear.Damage);
            else if (spear.TargetGuy != null)
            {
                var group = (spear.TargetGuy.Task as Tasks.FollowLeaderTask);
                // Damage goes to a military guy: the target itself, or else the leader it follows.
                // A guy that is neither takes no damage.
                var military = spear.TargetGuy as MilitaryGuy ?? (group != null ? group.Leader : null);
                if (military != null)
                {
                    spear.TargetGuy.SetAnimationState("Soldier_Hit", 0.5f);
                    // LastHit is recorded only when the target belongs to the leader's group or is
                    // the leader.
                    if (military.Group.Contains(spear.TargetGuy) || military == spear.TargetGuy)
                        military.Group.LastHit = spear.TargetGuy;

                    military.Hurt(spear.Damage);
                }
            }
            else if (spear.TargetCiv != null)
                spear.TargetCiv.Hurt(spear.Damage);
            else if (spear.TargetGiant != null)
                spear.TargetGiant.Hurt(spear.Damage, spear.Thrower.Position.X);
        }

        public void AddSpear(SpearInfo spear)
        {
            this.spearQueue.AddSpear(spear);
        }

        public void UnregisterEvents()
        {
            this.spearQueue.ForEach(spear => spear.UnregisterEvents());
        }
    }

    public class SpearQueue : List<SpearInfo>
    {
        public void AddSpear(SpearInfo item)
        {
            base.Add(item);
            // Sorting after each add keeps the earliest due spear at index 0. List.Sort is not
            // stable, so spears due at the same time may swap order.
            base.Sort((s1, s2) => (TimeSpan.Compare(s1.TimeToUpdate, s2.TimeToUpdate)));
        }
    }

    public class SpearInfo
    {
        public SpearStatus Status;
        public TimeSpan TimeToUpdate;
        public Guy Thrower;
        public Guy TargetGuy;
        public Civilization TargetCiv;
        public NatureAsset TargetAsset;
        public float Damage;
        public Giant TargetGiant;

        #region SpearLaunched Event

        public event EventHandler SpearLaunched;

        public void OnSpearLaunched(EventArgs e)
        {
            EventHandler handler = SpearLaunched;
            if (handler != null) handler(this, e);
        }

        #endregion

        #region SpearLanded Event

        public event EventHandler SpearLanded;

        public void OnSpearLanded(EventArgs e)
        {
            EventHandler handler = SpearLanded;
            if (handler != null) handler(this, e);
        }

        #endregion

        public void UnregisterEvents()
        {
            // Clearing all handlers stops queued spears from calling back into listeners that are
            // going away.
            this.SpearLaunched = null;
            this.SpearLanded = null;
        }
    }
}
