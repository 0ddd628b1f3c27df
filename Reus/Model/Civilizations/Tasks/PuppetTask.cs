/*
 * Runs a puppet show as a coroutine. After yielding the base happening step, the worker plays a
 * setup animation, a looping act and a breakdown, each timed by waits tied to the planet, and then
 * the task is marked finished.
 */
using QuaviBex;

namespace Reus.Model.Civilizations.Tasks
{
	public class PuppetTask : HappeningTask
	{
		public PuppetTask ( Planet planet, Happening happening )
			: base ( planet, happening )
		{
		}

		public override System.Collections.IEnumerator Execute ()
		{
			yield return base.Execute ();
			this.Worker.SetAnimationState ( "Puppetmaster_Setup", 3f );
			yield return new WaitForSeconds ( this.Planet, 3f );
			this.Worker.SetAnimationState ( "Puppetmaster_Loop" );
			// The loop lasts 6 seconds plus 8 times a random float, so each show has a different
			// length.
			yield return new WaitForSeconds ( this.Planet, 6f + 8f * RandomHelper.NextFloat () );
			this.Worker.SetAnimationState ( "Puppetmaster_Breakdown", 3f );
			yield return new WaitForSeconds ( this.Planet, 3f );
			this.Progress = TaskProgress.Finished;
		}
	}
}
