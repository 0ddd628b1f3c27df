/*
 * Starts giant animations for the view: Play builds an AnimationContext, records the request as
 * LastAnimationEvent and raises PlayAnimation so a listener can play it, returning the context for
 * waiting on ends and named events. PlayAnimationEventArgs carries the request's name, cross-fade
 * duration, context, velocity-sync flag and start time.
 */
using Reus.Settings;
using System;
using System.Xml.Serialization;

namespace Reus.Model.Giants
{
    public class GiantAnimation
    {
        private readonly Planet planet;
        private AnimationContext lastAnimationContext;
        private TimeSpan lastAnimationStartTime = new TimeSpan();

        public string CurrentAnimation
        { get { return LastAnimationEvent == null ? null : LastAnimationEvent.Name; } }
        public TimeSpan LastAnimationStartTime
        { get { return LastAnimationEvent == null ? new TimeSpan() : LastAnimationEvent.StartTime; } }
        public PlayAnimationEventArgs LastAnimationEvent { get; private set; }

        public AnimationContext Play(string name, float blendDuration = 0, bool syncWithVelocity = false, bool forceRestart = true, TimeSpan? startTime = null)
        {
            //if we're already running this animation, and we don't want to force an 
            //animation restart, then just reset the last animation context
            if (this.CurrentAnimation == name && !forceRestart)
            {
                // The same context is reused and its record of ends and named events cleared; no
                // event is raised, so the listener keeps playing as before.
                this.lastAnimationContext.Reset();
                return lastAnimationContext;
            }

            var context = this.lastAnimationContext = new AnimationContext(name);
            // Copied to a local before the null check, so the call uses the same delegate that was
            // tested.
            var handler = this.PlayAnimation;
            // Without an explicit start time the planet's current game time is used; this stored
            // event is what CurrentAnimation and LastAnimationStartTime read.
            LastAnimationEvent = new PlayAnimationEventArgs(name, blendDuration, context, syncWithVelocity, startTime ?? planet.GameTime);
            if (handler != null)
                handler(this, LastAnimationEvent);

            return context;
        }

        public GiantAnimation(Planet planet)
        {
            this.planet = planet;
        }

        public event EventHandler<PlayAnimationEventArgs> PlayAnimation;
    }

    public class PlayAnimationEventArgs : EventArgs
    {
        public PlayAnimationEventArgs(String name, float crossFadeDuration, AnimationContext context, bool syncWithVelocity, TimeSpan startTime)
        {
            this.Context = context;
            this.Name = name;
            this.CrossFadeDuration = crossFadeDuration;
            this.SyncWithVelocity = syncWithVelocity;
            this.StartTime = startTime;
        }
        public String Name { get; set; }
        public float CrossFadeDuration { get; set; }
        public AnimationContext Context { get; private set; }
        public Boolean SyncWithVelocity { get; private set; }
        public TimeSpan StartTime { get; private set; }
    }
}
