/*
 * A spectator walks to a seat near a happening and sits facing it until the happening is finished.
 * It then lingers a random time and finishes.
 */
namespace Reus.Model.Civilizations.Tasks
{
    using System;
    using System.Collections;

    using Microsoft.Xna.Framework;

    using QuaviBex;

    public class GoToHappeningTask : AbstractTask
    {
        public GoToHappeningTask(Planet planet, Happening happening)
            : base(planet)
        {
            this.Happening = happening;
        }

        public Happening Happening { get; set; }

        public override IEnumerator Execute()
        {
            // phi lies in [π, 1.3π] and is mirrored to [0.7π, π] half the time, so cos(phi) stays
            // between about -1 and -0.59. The seat is therefore 0.12 to 0.2 patch widths on the
            // negative-x side, and about 0.002 to 0.1 lower in y.
            float phi = (1.0f + 0.3f * RandomHelper.NextFloat()) * (float)Math.PI;
            if (RandomHelper.NextBool())
            {
                phi = 2 * (float)Math.PI - phi;
            }

            Vector2 offset = new Vector2((float)(0.2 * Math.Cos(phi)) / this.Planet.PlanetPatchCount, -0.05f + (float)(0.06 * Math.Sin(phi)));
            yield return new WaitForSeconds(this.Planet, 4.0f * RandomHelper.NextFloat());
            yield return new Follow(this.Worker, () => this.Happening.Location + offset, () => this.Planet.Distance(this.Worker.Position, this.Happening.Location + offset) < 0.1f / this.Planet.PlanetPatchCount);
            this.Worker.Thought = string.Empty;
            this.Worker.SetAnimationState("Sit", 0.0);
            this.Worker.Direction = new Vector2((float)Math.Sign(this.Planet.Distance(this.Worker.Position, this.Happening.Location)), this.Worker.Direction.Y);

            // Ends only after at least one performer has registered and all have left; a happening
            // nobody performs at keeps the spectator seated.
            while (!this.Happening.IsFinished)
            {
                yield return null;
            }

            yield return new WaitForSeconds(this.Planet, 8.0f * RandomHelper.NextFloat());

            this.Worker.Thought = string.Empty;
            this.Progress = TaskProgress.Finished;
        }
    }
}
