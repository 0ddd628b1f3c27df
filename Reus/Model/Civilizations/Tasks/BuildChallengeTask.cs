/*
 * Sends a worker to a challenge's site to hammer on it for five seconds while the challenge is in
 * the ChallengeAccepted state.
 */
namespace Reus.Model.Civilizations.Tasks
{
    using Microsoft.Xna.Framework;

    using QuaviBex;
    using Reus.Model.Civilizations.Challenges;

    public class BuildChallengeTask : BackAndForthTask
    {
        public CivChallenge Challenge;

        public BuildChallengeTask(Planet planet, CivChallenge challenge)
            : base(planet)
        {
            this.RequiredTime = 5.0f;
            this.Challenge = challenge;
            // The target is the patch centre, jittered by up to a fifth of a patch width and
            // shifted by the 0.15 radius in y: patch 4 of 20 gives x 0.225 ± 0.01 and y 0.35.
            this.Destination = this.Challenge.ObstaclePosition + new Vector2(RandomHelper.NextFloat(-0.2f, 0.2f) / (float)this.Planet.PlanetPatchCount, -this.Challenge.ObstacleRadius);
        }


        protected override void Arrived()
        {
            if (Challenge.State == CivChallengeState.ChallengeAccepted)
            {
                this.Worker.SetAnimationState("Process_Hammer", 0.0);   
            }
            else
            {
                // In any other state no work is done, and the required time drops to zero.
                this.RequiredTime = 0;
            }
        }

        protected override void Switch()
        {
            this.Worker.SetAnimationState("Walk", 0.0);
            this.Progress = TaskProgress.Finished;
        }
    }
}
