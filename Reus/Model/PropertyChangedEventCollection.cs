using System;
using System.Collections.Generic;
using QuaviBex;

namespace Reus.Model
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public T Property { get; private set; }

        public PropertyChangedEventArgs(T prop)
        {
            Property = prop;
        }
    }

    public class PropertyChangedEventCollection<T> : IPropertyChangedEventCollection<T>
        where T : struct
    {
        private Dictionary<T, EventHandler<PropertyChangedEventArgs<T>>> events;
        public PropertyChangedEventCollection()
        {
            if (!typeof(T).IsEnum)
            {
                throw new Exception("T must be an enum.");
            }

            events = new Dictionary<T, EventHandler<PropertyChangedEventArgs<T>>>();
            foreach (T e in Enum.GetValues(typeof(T)))
            {
                events.Add(e, null);
            }
        }

        public EventHandler<PropertyChangedEventArgs<T>> this[T index]
        {
            get { return events[index]; }
            set { events[index] = value; }
        }

        public void InvokePropertyChanged(object sender, T property, PropertyChangedEventArgs<T> args)
        {
            var handler = events[property];
            if (handler != null) { handler(sender, args); }
        }

        public void InvokePropertyChanged(object sender, T property)
        {
            InvokePropertyChanged(sender, property, new PropertyChangedEventArgs<T>(property));
        }
    }
}
