using System;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Holds a base value plus an animation-driven value and raises ValueChanged when the animated
    /// value changes.
    /// </summary>
    public class AnimationProperty<T> : IAnimatableProperty<T>
    {
        private T animationValue;
        private bool isAnimated;

        public event EventHandler<EventArgs> ValueChanged;

        public void InvokeValueChanged(EventArgs e)
        {
            var handler = ValueChanged;

            if (handler != null)
                handler(this, e);
        }

        object IAnimatableProperty.BaseValue
        {
            get { return this.BaseValue; }
        }

        /// <summary>
        /// Sets the animated object's value.
        /// </summary>
        public T AnimationValue
        {
            get
            {
                return this.animationValue;
            }

            set
            {
                // Unchanged values raise no event; a null value for a reference type throws here.
                if (value.Equals(this.animationValue))
                    return;
                this.animationValue = value;
                InvokeValueChanged(new EventArgs());
            }
        }

        /// <summary>
        /// Gets or sets the base value of this property. This used to determine the initial animation values.
        /// </summary>
        public T BaseValue { get; set; }

        /// <summary>
        /// Gets or sets whether this property has a base value.
        /// </summary>
        public bool HasBaseValue { get; set; }

        object IAnimatableProperty.AnimationValue
        {
            get { return this.AnimationValue; }
        }

        /// <summary>
        /// Gets or sets whether this property can be animated. When it is set to false the BaseValue will always be set to the current value.
        /// </summary>
        public bool IsAnimated
        {
            // A property without a base value always counts as animated.
            get
            {
                // This is true when this animation property is not part of a normal object.
                return this.isAnimated || !this.HasBaseValue;
            }
            set
            {
                if (this.isAnimated == value)
                    return;

                this.isAnimated = value;

                // Turning animation off copies the current animated value into the base value.
                if (!this.isAnimated)
                    this.BaseValue = this.animationValue;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationProperty{T}"/> class.
        /// </summary>
        /// <param name="initialValue">The initial base value.</param>
        public AnimationProperty(T initialValue)
            : this()
        {
            // Animated value starts equal to the base value without raising ValueChanged.
            this.BaseValue = initialValue;
            this.HasBaseValue = true;
            this.animationValue = this.BaseValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationProperty{T}"/> class.
        /// </summary>
        public AnimationProperty()
        {
            this.isAnimated = false;
        }

        /// <summary>
        /// Converts the AnimationProperty to the property value.
        /// </summary>
        public static implicit operator T(AnimationProperty<T> property)
        {
            // Conversion reads the animated value even when IsAnimated is false.
            return property.animationValue;
        }

        /// <summary>
        /// Gets or sets the value of this animation property. This safely handles value setting when this property is either animated or not.
        /// </summary>
        public T Value
        {
            get
            {
                return this.IsAnimated ? this.AnimationValue : this.BaseValue;
            }
            // Setting writes only the base value; while animated, Value keeps returning the
            // animated value.
            set
            {
                this.BaseValue = value;
            }
        }
    }
}
