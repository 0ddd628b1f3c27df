using System;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Provides an IAnimatableProperty for a property expressed as a pair of delegates.
    /// </summary>
    public sealed class DelegateAnimationProperty<T> : IAnimatableProperty<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateAnimationProperty&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="getter">A method that gets the value of the dependency property.</param>
        /// <param name="setter">A method that sets the value of the dependency property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="getter"/>
        /// or
        /// <paramref name="setter"/>
        /// </exception>
        public DelegateAnimationProperty(Func<T> getter, Action<T> setter)
        {
            if (getter == null)
            {
                throw new ArgumentNullException("getter");
            }
            if (setter == null)
            {
                throw new ArgumentNullException("setter");
            }
            GetValue = getter;
            SetValue = setter;
        }

        /// <summary>
        /// Turns true on the first AnimationValue set and never goes back to false.
        /// </summary>
        bool hasAnimationValue;

        /// <summary>
        /// Gets or sets the method to get the value of the dependency property.
        /// </summary>
        /// <value>A method that gets the value of the dependency property.</value>
        public Func<T> GetValue { get; set; }

        /// <summary>
        /// Gets or sets the method to set the value of the dependency property.
        /// </summary>
        /// <value>A method that sets the value of the dependency property.</value>
        public Action<T> SetValue { get; set; }

        /// <summary>
        /// The non-generic members box T on every read.
        /// </summary>
        object IAnimatableProperty.BaseValue
        {
            get { return BaseValue; }
        }

        #region IAnimatableProperty<T> Members

        /// <summary>
        /// Gets or sets a value to animate..
        /// </summary>
        /// <value>The animatable value.</value>
        public T AnimationValue
        {
            get
            {
                // Calls the getter on every read; nothing is cached.
                return GetValue();
            }
            set
            {
                // The setter runs first, so if it throws the flag is left as it was.
                SetValue(value);
                hasAnimationValue = true;
            }
        }

        /// <summary>
        /// Gets the base value of a property without animation.
        /// </summary>
        /// <value>The base value without animation.</value>
        public T BaseValue
        {
            // No separate base value is stored: this reads through the getter and returns whatever
            // was last set, animated values included.
            get { return AnimationValue; }
        }

        /// <summary>
        /// Gets a value that indiciates if the property has its base value.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the property has base value; otherwise, <c>false</c>.
        /// </value>
        public bool HasBaseValue
        {
            // False until a value has been set through AnimationValue; a value set directly
            // through SetValue does not count.
            get { return hasAnimationValue; }
        }

        object IAnimatableProperty.AnimationValue
        {
            get
            {
                return AnimationValue;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this property is animated.
        /// </summary>
        /// <value><c>true</c> if this property is animated; otherwise, <c>false</c>.</value>
        public bool IsAnimated { get; set; }

        #endregion
    }
}
