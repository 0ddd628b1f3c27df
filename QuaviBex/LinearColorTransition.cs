/*
 * Blends between a start and end color by a fraction through the indexer. It raises changing and
 * changed notifications whenever Start or End actually changes.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace QuaviBex
{
    public sealed class LinearColorTransition : IColorTransition, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Each change reuses these shared argument objects instead of allocating new ones.
        /// </summary>
        static readonly PropertyChangedEventArgs StartChangedEventArgs = new PropertyChangedEventArgs("Start");
        static readonly PropertyChangingEventArgs StartChangingEventArgs = new PropertyChangingEventArgs("Start");

        Color end;
        Color start;

        public LinearColorTransition (Color start, Color end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Both colors start as default Color, which is transparent black.
        /// </summary>
        public LinearColorTransition ()
        {
        }

        public Color Start
        {
            get { return start; }
            set
            {
                // Assigning the same color raises no events.
                if (start != value)
                {
                    // Listeners see the changing event while the old value is still in place, and
                    // the changed event after the new value is stored.
                    OnPropertyChanging (StartChangingEventArgs);
                    start = value;
                    OnPropertyChanged (StartChangedEventArgs);
                }
            }
        }

        public Color End
        {
            get { return end; }
            set
            {
                if (end != value)
                {
                    OnPropertyChanging (EndChangingEventArgs);
                    end = value;
                    OnPropertyChanged (EndChangedEventArgs);
                }
            }
        }

        static readonly PropertyChangedEventArgs EndChangedEventArgs = new PropertyChangedEventArgs("End");
        static readonly PropertyChangingEventArgs EndChangingEventArgs = new PropertyChangingEventArgs("End");

        public Color this[float t]
        {
            // t = 0 gives Start, t = 1 gives End, and 0.5 gives the color midway between them.
            get { return Color.Lerp(start, end, t); }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanging (PropertyChangingEventArgs e)
        {
            // Copying the delegate first keeps the null check and the call consistent if a handler
            // unsubscribes concurrently.
            PropertyChangingEventHandler changing = PropertyChanging;
            if (changing != null)
                changing (this, e);
        }

        public void OnPropertyChanged (PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
                changed (this, e);
        }
    }
}
