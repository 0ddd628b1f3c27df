/*
 * A timed task that walks to a given position, waits one second, then adds a new Junk at that
 * position to the worker's civilization.
 */
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
    public class DropJunkLocationTask : TimedLocationTask
    {
        public DropJunkLocationTask(Planet planet, Vector2 pos)
            : base(planet)
        {
            Destination = pos;
        }

        public override float RequiredTime
        {
            get
            {
                return 1f;
            }
        }

        protected override void FinishTask()
        {
            Worker.Civilization.Junk.Add(new Junk(Destination));
        }
    }
}
