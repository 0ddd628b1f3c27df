/*
 * Event data for a change of animation state, carrying the state left, the state entered, an
 * animation duration and a playback speed, each settable after construction.
 */
namespace Reus.Model.Civilizations
{
    using System;


    public class AnimationStateChangedEventArgs : EventArgs
    {
        public AnimationStateChangedEventArgs(string oldState, string newState, double animationDuration, float speed)
        {
            this.Speed = speed;
            this.AnimationDuration = animationDuration;
            this.OldState = oldState;
            this.NewState = newState;
        }

        public double AnimationDuration { get; set; }

        public float Speed { get; set; }

        public string OldState { get; set; }

        public string NewState { get; set; }
    }
}
