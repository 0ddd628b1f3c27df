using System;
using Microsoft.Xna.Framework;

namespace Reus.Model
{
    /// <summary>
    /// Something that walks over the planet towards GoalPosition. Positions are relative: X runs
    /// once around the ring from 0 to 1, Y is the height within the surface band. MaxSpeed is in
    /// patches per second.
    /// </summary>
    public abstract class Moveable : INotifyPropertyChanged<MoveableProperties>
    {
        private readonly PropertyChangedEventCollection<MoveableProperties> propertyChangedEvents = new PropertyChangedEventCollection<MoveableProperties>();
        private Vector2 position;
        private Vector2 speed;
        private Vector2 heading;

        /// <summary>
        /// For moveables read back from a save; the loader sets Planet afterwards.
        /// </summary>
        protected Moveable()
        {
            MaxSpeed = new ValueChain(0);
            MaxSpeed.PropertyChanged += (s, e) => InvokePropertyChanged(MoveableProperties.MoveSpeed);
        }

        protected Moveable(Planet planet)
            : this()
        {
            Planet = planet;
        }

        public Planet Planet { get; protected set; }

        public IPropertyChangedEventCollection<MoveableProperties> PropertyChanged
        {
            get { return propertyChangedEvents; }
        }

        /// <summary>
        /// Placing a moveable that stands on its goal moves the goal along, so it stays standing.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set
            {
                if (OnGoal) GoalPosition = value;
                SetPosition(value);
            }
        }

        public Vector2 GoalPosition { get; set; }

        /// <summary>
        /// The current velocity in relative units per second.
        /// </summary>
        public Vector2 Speed
        {
            get { return speed; }
            private set
            {
                if (speed == value) return;
                speed = value;
                InvokePropertyChanged(MoveableProperties.Speed);
            }
        }

        public ValueChain MaxSpeed { get; private set; }

        public bool OnGoal
        {
            get { return Planet.SignedDistance(position, GoalPosition).LengthSquared() < 1e-12f; }
        }

        public void StandStill()
        {
            GoalPosition = position;
            Speed = Vector2.Zero;
        }

        /// <summary>
        /// Chooses the direction to walk in: straight to the goal, the short way round the ring.
        /// </summary>
        public virtual void UpdateMind(TimeSpan elapsed)
        {
            heading = OnGoal ? Vector2.Zero : Vector2.Normalize(Planet.SignedDistance(position, GoalPosition));
        }

        public virtual void UpdateSpeed(TimeSpan elapsed)
        {
            Speed = heading * MaxSpeed.Value / Planet.PlanetPatchCount;
        }

        /// <summary>
        /// Moves by Speed for the elapsed time, stopping on the goal rather than passing it.
        /// </summary>
        public virtual void UpdateState(TimeSpan elapsed)
        {
            if (Speed == Vector2.Zero) return;

            var step = Speed * (float)elapsed.TotalSeconds;
            if (step.LengthSquared() >= Planet.SignedDistance(position, GoalPosition).LengthSquared())
            {
                SetPosition(GoalPosition);
                heading = Vector2.Zero;
                Speed = Vector2.Zero;
            }
            else
            {
                var next = position + step;
                SetPosition(new Vector2(next.X - (float)Math.Floor(next.X), next.Y));
            }
        }

        private void SetPosition(Vector2 value)
        {
            if (position == value) return;
            position = value;
            InvokePropertyChanged(MoveableProperties.Position);
        }

        protected void InvokePropertyChanged(MoveableProperties property)
        {
            propertyChangedEvents.InvokePropertyChanged(this, property);
        }
    }
}
