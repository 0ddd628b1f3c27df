/*
 * Runs storytelling as a coroutine. After yielding the base happening step, the worker plays the
 * storyteller animation for a randomized wait tied to the planet, and then the task is marked
 * finished.
 */
using System.Collections;
using QuaviBex;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
	public class StorytellerTask : HappeningTask
	{
		public StorytellerTask ( Planet planet, Happening happening )
			: base ( planet, happening ) {
		}

		public override System.Collections.IEnumerator Execute ()
		{
			yield return base.Execute ();
			this.Worker.SetAnimationState ( "Storyteller" );
			yield return new WaitForSeconds ( this.Planet, 6f + 8f * RandomHelper.NextFloat () );
			this.Progress = TaskProgress.Finished;
		}
	}
}
