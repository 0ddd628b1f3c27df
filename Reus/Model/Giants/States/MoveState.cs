/*
 * Moves the giant toward a target given as a fraction of the ring, for a patch its
 * RelativeCenterIndex. Each Process steps it closer and returns null when within margin or when
 * cancel returns true. Enter starts the walk animation. Exit zeroes Velocity and plays idle only
 * when no state follows. Destination and margin are saved but cancel is not, so a reloaded move
 * can only end by arriving.
 */
using System;
using Reus.IO;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Walks the giant the short way round the planet to a position, at its Movement in patches per
    /// second, until it is within the margin (relative position) or the cancel test passes.
    /// </summary>
    public class MoveState : IState, ISerializable
    {
        private float destination;
        private float margin;
        /// <summary>
        /// Tested on each Process before any step is taken.
        /// </summary>
        private readonly Func<bool> cancel;

        protected MoveState()
        {
        }

        public MoveState(float destination, float margin = 0, Func<bool> cancel = null)
        {
            this.destination = destination;
            this.margin = margin;
            this.cancel = cancel;
        }

        public MoveState(Patch patch, float margin = 0, Func<bool> cancel = null)
            : this(patch.RelativeCenterIndex, margin, cancel)
        {
        }

        public string Name { get { return "Move"; } }

        public bool IsOverridable { get { return true; } }

        public void Enter(Giant giant, TimeSpan totalGameTime)
        {
            giant.Animation.Play(AnimationNames.Walk, 0.3f, true, false);
        }

        public void Exit(Giant giant, TimeSpan totalGameTime, IState newState)
        {
            giant.Velocity = 0;
            if (newState == null)
                giant.Animation.Play(AnimationNames.Idle, 0.3f, false, false);
        }

        public IState Process(Giant giant, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            var distance = destination - giant.Position;
            // Subtracting the rounded value wraps the gap into about -0.5 to 0.5, the short way.
            // Destination 0.9 from position 0.1 gives 0.8, then -0.2, so the giant walks backwards
            // across 0.
            distance -= (float)Math.Round(distance);
            // The tiny epsilon absorbs float error so a move that has arrived is not stuck short
            // by a rounding crumb.
            if (Math.Abs(distance) <= margin + 1e-5f || (cancel != null && cancel()))
                return null;

            // Converts patches per second into ring fractions per second; 2 patches per second on
            // 40 patches gives 0.05.
            var speed = giant.MovementSpeed / giant.Planet.Surface.Count;
            // The step is capped at the remaining distance minus margin, so the giant stops at the
            // margin's edge instead of overshooting.
            var step = Math.Min(speed * (float)elapsedGameTime.TotalSeconds, Math.Abs(distance) - margin);
            giant.Direction = Math.Sign(distance);
            giant.Velocity = speed * Math.Sign(distance);
            giant.Position += step * Math.Sign(distance);
            return this;
        }

        public Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("Destination", destination);
            token.Add("Margin", margin);
            return token;
        }

        public void Deserialize(Token token, Giant giant, Planet planet)
        {
            // A missing destination falls back to the current position, so the move ends on its
            // first Process.
            destination = token.GetValue<float>("Destination", giant.Position);
            margin = token.GetValue<float>("Margin", 0f);
        }
    }
}
