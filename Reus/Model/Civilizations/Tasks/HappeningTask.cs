/*
 * Base for workers who perform at a happening: the worker walks to the happening's location and
 * registers as a performer, and CleanUp unregisters them.
 */
namespace Reus.Model.Civilizations.Tasks
{
    using System.Collections;

    public abstract class HappeningTask : AbstractTask
    {
        public Happening Happening { get; set; }

        protected HappeningTask(Planet planet, Happening happening)
            : base(planet)
        {
            this.Happening = happening;
            this.Destination = this.Happening.Location;
        }

        public override IEnumerator Execute()
        {
            yield return this.GoToDestination(false);
            this.Happening.RegisterPerformer(this.Worker);
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // Unregistering is what lets the happening finish once every performer has cleaned up.
            this.Happening.UnregisterPerformer(this.Worker);
        }
    }
}
