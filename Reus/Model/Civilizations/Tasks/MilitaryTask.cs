using System;
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.IO;
using QuaviBex;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// The task of a military leader: he gathers his group, equips it, and fights with spears;
    /// subclasses choose the target and when to go home.
    /// </summary>
    public abstract class MilitaryTask : AbstractTask
    {
        /// <summary>
        /// Seconds between two spears of the same unit.
        /// </summary>
        private const float SpearInterval = 1.5f;

        private TimeSpan lastSpearTime;

        protected MilitaryTask()
        {
        }

        protected MilitaryTask(Planet planet) : base(planet)
        {
        }

        public MilitaryGuy Lieutenant { get { return Worker as MilitaryGuy; } }

        public bool EnteringBoat { get; private set; }

        public virtual string IdleAnimationName { get { return "Soldier_Idle"; } }
        public virtual string WalkAnimationName { get { return "Soldier_Walk"; } }
        public virtual string ThrowAnimationName { get { return "Soldier_Throw"; } }

        public abstract Group CreateGroup(MilitaryGuy leader);

        protected abstract float ChooseTarget(SpearInfo spear);

        /// <summary>
        /// Hands out the weapons; by default everyone carries a spear.
        /// </summary>
        public virtual void Equip()
        {
            Lieutenant.Item = Item.Spear;
            foreach (var guy in Lieutenant.Group) guy.Item = Item.Spear;
        }

        /// <summary>
        /// Raises the group, one follower per ten population up to the maximum army size. The
        /// civilization does this as it sends the soldier out, so he is never seen without one.
        /// </summary>
        public void RaiseGroup()
        {
            var civ = Worker.Civilization;
            Lieutenant.Group = CreateGroup(Lieutenant);
            var size = (int)Math.Min(civ.Parameters.War.MaxArmySize, civ.Population / 10);
            for (int i = 0; i < size; i++)
            {
                var follower = new Guy(civ, Worker.Position.X, Worker.Position.Y, false);
                civ.Guys.Add(follower);
                Lieutenant.Group.Add(follower);
            }
        }

        /// <summary>
        /// Raises the group if a loaded task has none, sets them following the leader and gives
        /// everyone this task's animations; the subclass then leads them.
        /// </summary>
        public override IEnumerator Execute()
        {
            if (Lieutenant.Group == null)
                RaiseGroup();
            foreach (var guy in Lieutenant.Group.Where(g => !(g.Task is FollowLeaderTask)))
                guy.ReplaceTask(new FollowLeaderTask(Lieutenant));
            foreach (var guy in Lieutenant.Group.Concat(new Guy[] { Lieutenant }))
            {
                guy.IdleAnimationName = IdleAnimationName;
                guy.WalkAnimationName = WalkAnimationName;
            }
            Equip();
            Worker.PlaySound(GuySounds.Battlecries);
            yield break;
        }

        /// <summary>
        /// Waits at the shore while the group boards.
        /// </summary>
        protected IEnumerator EnterBoat()
        {
            EnteringBoat = true;
            Worker.StandStill();
            yield return new WaitForSeconds(Planet, 1f);
            EnteringBoat = false;
        }

        /// <summary>
        /// Marches back to the city centre; the task and the followers' tasks then finish.
        /// </summary>
        protected IEnumerator ReturnHome()
        {
            Lieutenant.IsAttacking = false;
            Destination = Worker.Civilization.RandomPositionInCenter();
            yield return GoToDestination();
            foreach (var guy in Lieutenant.Group.ToArray())
            {
                guy.IdleAnimationName = guy.StandardIdleAnimationName;
                guy.WalkAnimationName = guy.StandardWalkAnimationName;
                if (guy.Task != null) guy.Task.Progress = TaskProgress.Finished;
            }
            Progress = TaskProgress.Finished;
        }

        /// <summary>
        /// Throws a spear from a random member of the group once the interval has passed.
        /// </summary>
        protected void TryThrowSpear()
        {
            if (Planet.GameTime - lastSpearTime < TimeSpan.FromSeconds(SpearInterval))
                return;
            lastSpearTime = Planet.GameTime;
            var thrower = Lieutenant.Group.Any() ? RandomHelper.RandomElement(Lieutenant.Group) : Lieutenant;
            var spear = new SpearInfo { Status = SpearStatus.Held, TimeToUpdate = Planet.GameTime + TimeSpan.FromSeconds(0.3), Thrower = thrower, Damage = Lieutenant.Damage };
            thrower.FacingDirection = Math.Sign(thrower.GetSignedDistance(ChooseTarget(spear)));
            thrower.SetAnimationState(ThrowAnimationName, 0.3);
            spear.SpearLaunched += (s, e) => SpearLaunch(spear);
            Lieutenant.Spears.AddSpear(spear);
        }

        protected void ResetSpearTime()
        {
            lastSpearTime = Planet.GameTime;
        }

        protected virtual void SpearLaunch(SpearInfo spear)
        {
            spear.Thrower.PlaySound(spear.Thrower.Item == Item.Gun ? GuySounds.Rifle : GuySounds.Spear);
        }

        public override void CleanUp()
        {
            base.CleanUp();
            Lieutenant.IsAttacking = false;
            Lieutenant.Spears.UnregisterEvents();
        }

        public override TokenDictionary Serialize()
        {
            var t = base.Serialize();
            if (Lieutenant.Group != null) t.Add("Group", Lieutenant.Group.Serialize());
            return t;
        }

        public override void Deserialize(Token token)
        {
            base.Deserialize(token);
            var group = token["Group"] as TokenList;
            if (group == null) return;
            Lieutenant.Group = CreateGroup(Lieutenant);
            Lieutenant.Group.Deserialize(group, Planet);
        }
    }
}
