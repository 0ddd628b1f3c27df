/*
 * Defines a military task in which a lieutenant and its angry mob chase and spear a giant, plus a
 * settings type tied to its settings path. Execute runs as a coroutine: after the base setup it
 * hands out random items, then each frame faces and walks toward the giant, attacks and throws
 * within range, and otherwise resets the spear timer. The hunt ends when StopHunting is called,
 * the giant is cleared, or, outside a crusade, the giant leaves the civilization's widened reach.
 * The worker then returns home. The crusade flag and giant are saved with the task.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Giants;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations.Tasks
{
    [Task(typeof(GiantAttackTask), "Settings/Model/Tasks/GiantAttackTask")]
    public class GiantAttackTaskSettings : TaskSettings
    {
        public float HPModifier;
        public float DamageModifier;
        public float CrusadeDamageModifier;
        public int NonCrusadeFollowOutsideReachRange;
    }

    [Guid("2275CC29-3046-4F8C-99BB-0D991E1ABEE0")]
    public class GiantAttackTask : MilitaryTask
    {
        private bool isCruisade;
        private GiantAttackTaskSettings settings;

        private bool stopAttacking;
        public Giant Giant { get; set; }

        /// <summary>
        /// Leaves settings and giant unset; Deserialize fills Giant and the crusade flag but not
        /// settings.
        /// </summary>
        public GiantAttackTask()
        {
        }

        public GiantAttackTask(GiantAttackTaskSettings settings, Giant giant, bool isCruisade = false)
            : base(giant.Planet)
        {
            this.stopAttacking = false;

            this.settings = settings;
            Giant = giant;
           
            this.isCruisade = isCruisade;

               
        }

        public bool IsCruisade
        {
            get { return isCruisade; }
        }


        public override string IdleAnimationName
        {
            get { return "Gianthunter_Idle"; }
        }

        public override string WalkAnimationName
        {
            get { return "Gianthunter_Walk"; }
        }

        public override string ThrowAnimationName
        {
            get { return "Gianthunter_Throw"; }
        }

        public override IEnumerator Execute()
        {
            yield return base.Execute();

			// Each member gets its own random item, cast from an integer drawn with bounds 0 and
			// 6.
			Worker.Item = (Item)RandomHelper.NextInt32 (0, 6);
			Lieutenant.Group.Foreach<Guy> (g => g.Item = (Item)RandomHelper.NextInt32 (0, 6));
            Progress = TaskProgress.Appointed;

            while (!stopAttacking && Giant != null)
            {
                // Math.Sign yields -1, 0 or 1, turning the signed distance into a facing
                // direction.
                Worker.FacingDirection = Math.Sign(Worker.GetSignedDistance(Giant.Position));

                // On an ocean patch the worker boards a boat first, and the coroutine waits for
                // that to finish.
                if (Worker.Patch.Type == PatchType.Ocean)
                {
                    yield return EnterBoat();
                }

                Worker.GoalPosition = new Vector2(Giant.Position, 0.5f);

                // Range is in patches while positions are planet fractions, hence the division;
                // e.g. range 3 on a 60-patch planet means 0.05.
                if (Worker.GetDistance(Giant.Position) < Lieutenant.Range/Planet.PlanetPatchCount)
                {
                    Worker.GoalPosition = Worker.Position;

                    // Animations reset only on the switch into attacking, not on every frame in
                    // range.
                    if (!Lieutenant.IsAttacking)
                    {
                        Lieutenant.IsAttacking = true;

                        Worker.SetAnimationState(Worker.IdleAnimationName, 0);
                        Lieutenant.Group.Foreach(g => g.SetAnimationState(Worker.IdleAnimationName,0));
                    }

                    TryThrowSpear();
                }
                else
                {
                    ResetSpearTime();
                    Lieutenant.IsAttacking = false;
                }

                // if the guy isn't going on a crusaid, the quest should end.
                if ((!isCruisade) && (!Worker.Civilization.GetReach(settings.NonCrusadeFollowOutsideReachRange).Contains(Giant.Patch)))
                {
                    // A non-crusade hunt ends once the giant's patch lies outside the reach
                    // widened by NonCrusadeFollowOutsideReachRange; a crusade keeps following.
                    stopAttacking = true;
                }

                // One loop iteration per frame.
                yield return null;
            }

            Giant = null;
            yield return ReturnHome();
        }

        protected override float ChooseTarget(SpearInfo spear)
        {
            // Stores the giant on the spear so SpearLaunch aims at it; the returned x is the
            // target position.
            spear.TargetGiant = Giant;
            return Giant.Position;
        }

        protected override void SpearLaunch(SpearInfo spear)
        {
            base.SpearLaunch(spear);

            // Positive p means the giant lies at a larger x than the lieutenant.
            var p = spear.TargetGiant.Position - Lieutenant.Position.X;

            // Note that the 'Giant.Position' refers to the center of the giant haed patch.
            // As the head is slightly bigger than one patch, this can sometimes be a bit off, so
            // we slightly randomize the target. Also, some patches at the map border are slightly bigger than
            // just one patch. To play it safe we move the target towards the giant. 

            if (p > 0.5f)
            {
                // A gap over half a unit is taken the short way around, so the sign flips; e.g. p
                // = 0.7 becomes -1.
                p = -1f;
            }
            else if (p < -0.5f)
            {
                p = 1f;
            }

            // Only the direction survives: -1, 0 or 1.
            p = Math.Sign(p);

            // The target is pushed 0.3 to 0.9 of a patch further along p, away from the
            // lieutenant, at a random height from 1 to 2.5; with p = 0 there is no offset.
            Lieutenant.Spears.ThrowSpearAt(new Vector2(spear.TargetGiant.Position + p * (0.3f + 0.6f * RandomHelper.NextFloat()) / Planet.PlanetPatchCount, 1 + 1.5f * RandomHelper.NextFloat()),
                                           spear.TargetGiant);
        }

        public override Group CreateGroup(MilitaryGuy leader)
        {
            // Giant hunters gather as an AngryMob.
            return new AngryMob(leader);
        }

		public override void CleanUp ()
		{
			// Facing is reset before the base cleanup runs.
			Worker.FacingDirection = 0;
			base.CleanUp ();
		}


        public override TokenDictionary Serialize()
        {
            var t = base.Serialize();

            t.Add("IsCruisade", isCruisade);
            t.Add("Giant", Giant);
            return t;
        }

        public override void Deserialize(Token token)
        {
            base.Deserialize(token);
            // A missing IsCruisade entry loads as true.
            this.isCruisade = token.GetValue("IsCruisade", true);
            this.Giant = token.GetValue<Giant>("Giant");
        }

        public void StopHunting()
        {
            this.stopAttacking = true;
        }
    }
}
