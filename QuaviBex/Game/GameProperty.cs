/*
 * A typed property of a GameObject whose visible Value comes from, in order, an active animation
 * value, a locally set value, the owner's template, or the metadata default. Writes through Value
 * or AnimationValue raise Changing, whose handlers can coerce the new value. Changed is raised
 * only if the coerced value differs from the old one. Switching IsAnimated moves the visible value
 * between the base and animation values, and turning it on fires the same events.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QuaviBex.Animation;

namespace QuaviBex.Game
{
    public class GameProperty<T> : IGameProperty, IAnimatableProperty<T>
    {
        /// <summary>
        /// Local value, which counts only while hasLocalValue is true.
        /// </summary>
        private T value;

        private bool hasLocalValue;

        /// <summary>
        /// Set by IsAnimated; while it is true, Value returns animationValue and HasLocalValue
        /// reports true.
        /// </summary>
        private bool hasAnimationValue;
        private T animationValue;

        public GameProperty(GameObject owner, GamePropertyMetadata<T> metadata)
        {
            Owner = owner;
            Metadata = metadata;
            HasLocalValue = false;
        }

        public GamePropertyMetadata<T> Metadata { get; private set; }

        public T Value
        {
            get
            {
                if (IsAnimated)
                    return animationValue;

                if (hasLocalValue)
                    return value;

                if (Owner.Template != null)
                    return Owner.Template.Properties.GetValue(Metadata);

                return Metadata.DefaultValue;
            }
            set
            {
                T localValue = value;
                // oldValue is the visible value, so a write that changes nothing, or one coerced
                // back to the old value, stores nothing and raises no events.
                T oldValue = Value;

                if (!IsAnimated)
                {
                    if (Equals(localValue, oldValue)) return;

                    OnChanging(localValue, oldValue, out localValue);

                    if (!Equals(localValue, oldValue))
                    {
                        this.value = localValue;

                        hasLocalValue = true;

                        OnChanged(localValue, oldValue);
                    }
                }
                else
                {
                    // While animated, the write is stored without events because Value keeps
                    // returning the animation value; turning IsAnimated off later replaces it with
                    // the animation value.
                    this.value = localValue;
                    hasLocalValue = true;
                }
            }
        }

        private void OnChanged(T newValue, T oldValue)
        {
            if (Changed != null)
                Changed(this, new GamePropertyEventArgs<T>(oldValue, newValue, this));
        }

        private void OnChanging(T newValue, T oldValue, out T coercedValue)
        {
            var eventArgs = new GamePropertyEventArgs<T>(oldValue, newValue, this);
            coercedValue = newValue;

            if (Changing != null)
            {
                Changing(this, eventArgs);
                coercedValue = eventArgs.CoercedValue;
            }
        }

        #region IGameProperty Members

        public string Name
        {
            get { return Metadata.Name; }
        }

        public GameObject Owner { get; private set; }

        object IGameProperty.Value
        {
            get { return Value; }
            // The object setter casts, so a value of the wrong type throws InvalidCastException.
            set { Value = (T) value; }
        }

        public bool HasLocalValue
        {
            get { return hasLocalValue || hasAnimationValue; }
            private set { hasLocalValue = value; }
        }

        IGamePropertyMetadata IGameProperty.Metadata
        {
            get { return Metadata; }
        }

        public void Parse(string value)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof (T));

            if (converter == null || !converter.CanConvertFrom(typeof(string)))
                throw new NotSupportedException();

            // Conversion uses the invariant culture and goes through the Value setter, so Changing
            // and Changed fire as for any other write.
            Value = (T) converter.ConvertFromString(null, CultureInfo.InvariantCulture, value);
        }

        /// <summary>
        /// Clears only the local value; the visible value can fall back to the template or the
        /// default without any Changing or Changed event.
        /// </summary>
        public void Reset()
        {
            value = default(T);
            HasLocalValue = false;
        }

        IAnimatableProperty IGameProperty.AsAnimatable
        {
            get { return this; }
        }

        public IAnimatableProperty<T> AsAnimatable
        {
            get { return this; }
        }
        #endregion

        #region Explicit Cast Operators

        public static explicit operator T(GameProperty<T> p)
        {
            return p.Value;
        }

        #endregion

        #region Events

        public event EventHandler<GamePropertyEventArgs<T>> Changing;
        public event EventHandler<GamePropertyEventArgs<T>> Changed;

        #endregion

        #region IAnimatableProperty<T> Members

        object IAnimatableProperty.BaseValue
        {
            get { return BaseValue; }
        }

        /// <summary>
        /// Gets or sets the animation value.
        /// </summary>
        public T AnimationValue
        {
            get { return animationValue; }
            set
            {
                // While not animated, the value is only staged; IsAnimated compares it against
                // BaseValue when animation starts.
                if (!IsAnimated)
                {
                    animationValue = value;
                    return;
                }

                T localValue = value;
                // Value is the current animation value here, since IsAnimated is true.
                T oldValue = Value;

                if (Equals(localValue, oldValue)) return;

                OnChanging(localValue, oldValue, out localValue);

                if (!Equals(localValue, oldValue))
                {
                    animationValue = localValue;

                    OnChanged(localValue, oldValue);
                }
            }
        }

        public T BaseValue {
            get
            {
                if (hasLocalValue)
                    return value;

                if (Owner.Template != null)
                    return Owner.Template.Properties.GetValue(Metadata);

                return Metadata.DefaultValue;
            }
        }

        public bool HasBaseValue
        {
            get { return true; }
        }

        object IAnimatableProperty.AnimationValue
        {
            get { return animationValue; }
        }

        public bool IsAnimated
        {
            get { return hasAnimationValue; }
            set
            {
                if (hasAnimationValue == value)
                    return;

                hasAnimationValue = value;

                if (hasAnimationValue)
                {
                    // Turning animation on changes the visible value from BaseValue to the staged
                    // animationValue, so events fire only if the two differ. Example: base 5 and
                    // staged 8 raise Changing from 5 to 8; a handler that coerces to 6 stores 6,
                    // and Changed reports 5 to 6.
                    T initialValue = BaseValue;
                    T currentValue = animationValue;

                    if (Equals(initialValue, currentValue))
                        return;

                    OnChanging(currentValue, initialValue, out currentValue);
                    // Stored even when coerced back to the base value, which Value then shows.
                    animationValue = currentValue;

                    if (!Equals(initialValue, currentValue))
                        OnChanged(currentValue, initialValue);
                }
                else
                {
                    // Turning animation off keeps the last animated value visible by making it the
                    // local value, so no events are raised.
                    hasLocalValue = true;
                    this.value = animationValue;
                }
            }
        }

        #endregion
    }
}
