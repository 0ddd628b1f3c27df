/*
 * Wraps one animation instance and an animation manager and forwards timing, speed, weight, pause
 * and finish notifications straight to that instance. AnimationInstance is a class, so every copy
 * of this struct drives the same instance.
 */
using System;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Used internally to adjust <see cref="AnimationInstance" />s.
    /// </summary>
    public struct AnimationController
    {
        private AnimationInstance instance;
        private AnimationManager manager;

        public AnimationInstance AnimationInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Subscribes directly on the wrapped instance, so handlers remain attached after this
        /// controller value is discarded.
        /// </summary>
        public event EventHandler<AnimationFinishedEventArgs> AnimationFinished
        {
            add { instance.AnimationFinished += value; }
            remove { instance.AnimationFinished -= value; }
        }

        public TimeSpan Time
        {
            get { return instance.Time; }
            set { instance.Time = value; }
        }

        public float Speed
        {
            get { return instance.Speed; }
            set { instance.Speed = value; }
        }

        public float Weight
        {
            get { return instance.Weight; }
            set { instance.Weight = value; }
        }

        /// <summary>
        /// A default-constructed controller has a null instance, and any member that forwards to it
        /// throws NullReferenceException.
        /// </summary>
        internal AnimationController (AnimationManager manager, AnimationInstance instance)
        {
            this.instance = instance;
            this.manager = manager;
        }


        public void Resume ()
        {
            instance.Resume ();
        }

        public void Pause ()
        {
            instance.Pause ();
        }

        public bool IsPaused
        {
            get { return instance.IsPaused; }
            set { instance.IsPaused = value; }
        }

        /// <summary>
        /// Update runs before Apply so the chain applies values computed with the manager for the
        /// current time.
        /// </summary>
        public void UpdateAndApply ()
        {
            AnimationInstance.CompositionChain.Update (manager);
            AnimationInstance.CompositionChain.Apply ();
        }
    }
}
