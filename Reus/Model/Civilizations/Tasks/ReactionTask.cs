/*
 * Plays a worker's reaction to something on a patch: the worker stops, faces the patch, plays the
 * reaction animation and waits a random time chosen per reaction. A panicked worker instead runs
 * at double base speed in short random spurts for that time. An Amaze_01 reaction ends with a step
 * away from the patch.
 */
namespace Reus.Model.Civilizations.Tasks
{
    using Reus.Settings.Model;

    using System;
    using System.Collections;

    using Microsoft.Xna.Framework;

    using QuaviBex;

    public class ReactionTask : AbstractTask
    {
        private readonly Patch patchWhereItAllHappens;

        private readonly GuyReaction reaction;

        public ReactionTask(Planet planet, Patch patch, GuyReaction guyReaction)
            : base(planet)
        {
            this.patchWhereItAllHappens = patch;
            this.reaction = guyReaction;
        }

        public override IEnumerator Execute()
        {
            bool isPanicked = reaction == GuyReaction.Panic;

            if (isPanicked)
            {
                // Sets the base of the speed chain rather than adding a modifier; it is set back
                // to Guy.BaseSpeed after the spurts.
                this.Worker.MaxSpeed.InitialValue = Guy.BaseSpeed * 2;
            }

            // Setting the goal to the current position stops the worker.
            this.Worker.GoalPosition = this.Worker.Position;
            // Direction.X becomes -1, 0 or 1 toward the patch, by the sign of the signed distance;
            // Y is kept.
            this.Worker.Direction = new Vector2((float)Math.Sign(this.Worker.GetSignedDistance(this.patchWhereItAllHappens.Index)), this.Worker.Direction.Y);

            this.Worker.SetAnimationState(reaction.ToString(), 0.0);

            double reactionDuration;
            
            switch (reaction)
            {
                // Random durations in seconds: Surprised 1–3, Amaze_01 3–5, Amaze_02 4–8, Fearful
                // 4–16, Panic 6–8.
                case GuyReaction.Surprised:
                    reactionDuration = 1.0f + RandomHelper.NextFloat() * 2.0f;
                    break;
                case GuyReaction.Amaze_01:
                    reactionDuration = 3.0f + RandomHelper.NextFloat() * 2.0f;
                    break;
                case GuyReaction.Amaze_02:
                    reactionDuration = 4.0f + RandomHelper.NextFloat() * 4.0f;
                    break;
                case GuyReaction.Fearful:
                    reactionDuration = 4.0f + RandomHelper.NextFloat() * 12.0f;
                    break;
                case GuyReaction.Panic:
                    reactionDuration = 6.0f + RandomHelper.NextFloat() * 2.0f;
                    break;
                default:
                    // Any other reaction waits one second.
                    reactionDuration = 1.0;
                    break;
            }

            if (isPanicked)
            {
                while (reactionDuration > 0d)
                {
                    // Each spurt targets one patch width left or right, with y jittered by up to
                    // 0.1 and clamped to [0, 1].
                    this.Worker.GoalPosition = new Vector2(
                        this.Worker.Position.X + (RandomHelper.NextBool() ? -1 : 1) / (float)this.Planet.PlanetPatchCount,
                        MathHelper.Clamp(this.Worker.Position.Y + RandomHelper.NextFloat(-0.1f, 0.1f), 0.0f, 1.0f));

                    // Spurts last 0.5 to 1.5 seconds, and the last one is cut to what remains: 6.8
                    // seconds might split into 1.5, 1.4, 1.3, 1.2, 1.1 and a final 0.3.
                    double spurtDuration = Math.Min(reactionDuration, RandomHelper.NextFloat(0.5f, 1.5f));
                    reactionDuration -= spurtDuration;

                    yield return new WaitForSeconds(this.Planet, (float)spurtDuration);
                }

                if (isPanicked)
                {
                    this.Worker.MaxSpeed.InitialValue = Guy.BaseSpeed;
                }
            }
            else
            {
                yield return new WaitForSeconds(this.Planet, (float)reactionDuration);
            }

            if (reaction == GuyReaction.Amaze_01)
            {
                // Steps one patch width opposite the facing direction, then waits 1.5 seconds
                // before finishing.
                this.Worker.GoalPosition = this.Worker.Position + new Vector2(-this.Worker.Direction.X / this.Planet.PlanetPatchCount, 0.0f);
                yield return new WaitForSeconds(this.Planet, 1.5f);
            }

            this.Progress = TaskProgress.Finished;
        }
    }
}
