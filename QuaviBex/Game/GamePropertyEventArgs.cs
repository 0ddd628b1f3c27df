/*
 * Describes a change to a game property: the old value, the requested new value, and a coerced
 * value that starts equal to the new value. The coerced value has a public setter, so a receiver
 * of the event can replace it. The generic class stores its typed property in the base field, so
 * both Property getters return the same object.
 */
using System;

namespace QuaviBex.Game
{
    public abstract class GamePropertyEventArgs : EventArgs
    {
        protected IGameProperty property;

        public IGameProperty Property
        {
            get { return property; }
        }
    }

    public class GamePropertyEventArgs<T> : GamePropertyEventArgs
    {
        public GamePropertyEventArgs(T oldValue, T newValue, GameProperty<T> property)
        {
            this.property = property;
            
            OldValue = oldValue;
            NewValue = newValue;
            CoercedValue = newValue;
        }

        public T OldValue { get; internal set; }
        public T NewValue { get; internal set; }
        public T CoercedValue { get; set; }

        /// <summary>
        /// Hides the base getter with a typed view of the same field.
        /// </summary>
        public new GameProperty<T> Property
        {
            get { return (GameProperty<T>) property; }
        }
    }
}
