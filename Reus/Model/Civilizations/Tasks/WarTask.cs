/*
 * Defines a military task in which a lieutenant and its battalion fight in a war, plus an empty
 * settings type tied to its settings path. Execute takes one off the civilization's army count,
 * joins the war's unit list, then loops each frame while the task stays busy. Each pass targets
 * the first enemy unit in the war, or else the other civilization's center, walks there and throws
 * spears in range. The loop ends when the task is voided, as when the lieutenant dies, or the war
 * is cleared; the group then returns home and the army count is restored.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Wars;
using Reus.Settings.Model;
using QuaviBex.Extensions;



namespace Reus.Model.Civilizations.Tasks
{
	[Task(typeof(WarTask), "Settings/Model/Tasks/WarTask")]
	public class WarTaskSettings : TaskSettings
	{
	}

	[Guid("0441019D-D6AF-4CBF-8B0A-17D6C66D6B6F")]
	public class WarTask : MilitaryTask
	{
		/// <summary>
		/// A field initializer, so it is read from the settings singleton each time a task is
		/// constructed.
		/// </summary>
		private readonly Reus.Settings.Model.WarParameters parameters = ModelSettings.Instance.CivParams.War;

		private MilitaryGuy otherUnit;
		
		private Civilization otherCiv;
			
		public War War { get; set; }

		/// <summary>
		/// Parameterless constructor; Deserialize restores War.
		/// </summary>
		public WarTask()
		{
		}
        
		public WarTask(Planet planet, WarTaskSettings settings, War war)
			: base(planet)
		{
			War = war;
		}


		public override string IdleAnimationName
		{
			get { return "Soldier_Idle"; }
		}

		public override string WalkAnimationName
		{
			get{ return "Soldier_Walk"; }
		}

        public override bool CheckValidity(Civilization civ)
        {
            // The task is invalid once the opposing civilization's HP is 0 or less, before any
            // base checks run.
            if (War.OtherCivilization(civ).HP <= 0)
			{
				return false;
			}

            return base.CheckValidity(civ);
        }
        public override void Equip()
        {
			// Maps strength linearly onto 0..1 between the bounds; e.g. bounds 10 and 30 with
			// strength 25 give 0.75, and strength 5 clamps to 0.
			var gunPerc = MathHelper.Clamp((Worker.Civilization.StatStrength - parameters.WarGunMinBound) / (parameters.WarGunMaxBound - parameters.WarGunMinBound), 0, 1);

			// Any positive gun share gives the lieutenant a Gun, otherwise a Sword.
			Lieutenant.Item = gunPerc > 0 ? Item.Gun : Item.Sword;
			// Everyone starts with a spear, then a random gunPerc share is rearmed; (int)
			// truncates, so 0.75 of 6 members gives 4 guns.
			Lieutenant.Group.Foreach (guy => guy.Item = Item.Spear);
			Lieutenant.Group.Shuffle (QuaviBex.RandomHelper.Random).Take ((int)(gunPerc * Lieutenant.Group.Count)).Foreach (guy => guy.Item = Item.Gun);
        }

        public override IEnumerator Execute()
        {
            // The unit leaves the army count while out, and is added back after returning home.
            Worker.Civilization.Army -= 1;

			yield return base.Execute ();


			// ensure war is set:
			if (War != null && !War.MilitaryUnits.Contains (Lieutenant)) {
				// The Contains check keeps the lieutenant from being listed twice.
				War.MilitaryUnits.Add (Lieutenant);
			}
           
            // if our lieutenant dies, this task must be removed!
            ((Guy) Lieutenant).PropertyChanged[GuyProperties.Dead] += CheckWorker;

            // set to busy
            Destination = Worker.Position;
            // The loop runs only while Progress stays Busy, which CheckWorker sets to Voided when
            // the worker dies.
            Progress = TaskProgress.Busy;

            while (Progress == TaskProgress.Busy && War != null)
            {
				// Cleared each frame so a civilization target is used only when no enemy unit was
				// found this frame.
				otherCiv = null;

                // search the army 
                otherUnit =
                    War.MilitaryUnits.FirstOrDefault(g => g.Civilization != Worker.Civilization);

                if (Worker.Patch.Type == PatchType.Ocean)
                {
                    yield return EnterBoat();
                }

                // War is checked again because it may have been cleared while the boat coroutine
                // ran.
                if (War != null)
                {
                    if (otherUnit != null)
                    {
                        Destination = otherUnit.Position;
                    }
                    else
                    {
                        // randomly pick target in other civ.  Query War once to ensure continuity.
                        otherCiv = War.OtherCivilization(Worker.Civilization);
                        // Center index over the patch count gives a planet fraction; e.g. patch 15
                        // of 60 gives 0.25, at height 0.5.
                        Destination = new Vector2((float)otherCiv.Center.Index / Planet.PlanetPatchCount, 0.5f);
                    }

					Worker.GoalPosition = Destination;

                    if (otherUnit != null || otherCiv != null)
                    {
                        if (otherUnit != null)
                        {
                            Destination = otherUnit.Position;
                        }

                        // Range in patches is divided by the patch count to compare with
                        // planet-fraction distance.
                        if (Planet.Distance(Worker.Position, Destination) < Lieutenant.Range /Planet.PlanetPatchCount)
                        {
							Worker.GoalPosition = Worker.Position;

                            // Animations reset only when switching into attacking.
                            if (!Lieutenant.IsAttacking)
                            {
                                Worker.SetAnimationState(Worker.IdleAnimationName, 0);
                                Lieutenant.Group.Foreach(g => g.SetAnimationState(Worker.IdleAnimationName,0));
                            }

                            Lieutenant.IsAttacking = true;
                            TryThrowSpear();
                        }
                        else
                        {
                            ResetSpearTime();
                            Lieutenant.IsAttacking = false;
                        }
                    }
                    // The frame yield sits inside the War check; if War is null the while
                    // condition ends the loop next.
                    yield return null;
                }
            }

			yield return ReturnHome ();

            // Restores the army count taken at the start.
            Worker.Civilization.Army += 1;

        }

        protected override void SpearLaunch(SpearInfo spear)
        {
            base.SpearLaunch(spear);

            if (spear.TargetGuy != null)
            {
                // A guy is aimed at directly; a civilization at a random point in its center.
                Lieutenant.Spears.ThrowSpearAt(spear.TargetGuy.Position);
            }
            else if (spear.TargetCiv != null)
            {
                Lieutenant.Spears.ThrowSpearAt(spear.TargetCiv.RandomPositionInCenter());
            }
        }

        public override Group CreateGroup(MilitaryGuy leader)
        {
            return new Battalion(leader);
        }

        protected override float ChooseTarget(SpearInfo spear)
        {
            if(otherUnit != null)
            {
                // Picks a random group member, or the enemy lieutenant itself when its group is
                // empty, and returns that guy's x.
                var target = otherUnit.Group.Any() ? otherUnit.Group.Shuffle(QuaviBex.RandomHelper.Random).First() : (Guy)otherUnit;
                spear.TargetGuy = target;
                return target.Position.X;
            }
            
			spear.TargetCiv = otherCiv;
            // Falls back to the other civilization's center as a planet fraction.
            return (float)otherCiv.Center.Index/ Planet.PlanetPatchCount;
        }

		public override void CleanUp ()
		{
			// After the base cleanup, the death handler added in Execute is removed.
			base.CleanUp ();

			((Guy)Lieutenant).PropertyChanged[GuyProperties.Dead] -= CheckWorker;
		}


		public override TokenDictionary Serialize()
		{
			var t = base.Serialize();
			t.Add("War", War);
			return t;
		}

		public override void Deserialize(Token token)
		{
			base.Deserialize(token);
			this.War = token.GetValue<War>("War");
		}

		void CheckWorker(object sender, PropertyChangedEventArgs<GuyProperties> propertyChangedEventArgs)
        {
            // translate to WorkingTask isVoid
            if (Worker.Dying)
            {
                // Voiding ends the Execute loop on its next Busy check.
                Progress =TaskProgress.Voided;
            }
        }
    }
}
