/*
 * Base for tasks that walk, wait and act: Execute goes to Destination, marks Busy, waits
 * RequiredTime seconds through WaitForSeconds, calls FinishTask, then marks Finished.
 */
using System.Collections;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
	public abstract class TimedLocationTask : AbstractTask
	{
		public abstract float RequiredTime { get; }

		protected TimedLocationTask (Planet planet) : base(planet)
		{

		}

		public override IEnumerator Execute ()
		{
			yield return GoToDestination (false);
			Progress = TaskProgress.Busy;
			yield return new WaitForSeconds (Planet, RequiredTime);
			FinishTask ();
			Progress = TaskProgress.Finished;

		}

		protected abstract void FinishTask();


	}
}
