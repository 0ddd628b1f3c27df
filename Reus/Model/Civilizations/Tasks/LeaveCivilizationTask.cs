using System.Collections;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// The worker walks out past the edge of his settlement's reach and leaves it for good.
    /// </summary>
    public class LeaveCivilizationTask : AbstractTask
    {
        public LeaveCivilizationTask(Planet planet) : base(planet)
        {
        }

        public override IEnumerator Execute()
        {
            var civ = Worker.Civilization;
            var edge = QuaviBex.RandomHelper.NextBool() ? civ.ReachLeft.NextPatch : civ.ReachRight.NextPatch;
            Destination = new Vector2(edge.GetRelativeCoordinate(0.5f), Worker.Position.Y);
            yield return GoToDestination(true);
            Progress = TaskProgress.Finished;
            civ.Guys.Remove(Worker);
        }
    }
}
