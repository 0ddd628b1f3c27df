/*
 * Mirrors every change to the public VisualChildren collection into Children by replaying its
 * change notification, then requests a new measure pass.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using QuaviBex.Collections;
using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    public abstract class Panel : UIControl
    {
        public ObservableCollection<UIControl> VisualChildren { get; private set; }

        protected Panel()
        {
            Style = "Panel";

            VisualChildren = new ObservableCollection<UIControl>();
            VisualChildren.CollectionChanged += OnChildrenChanged;
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Move and Reset invalidate measure and return early.
            if (args.Action == NotifyCollectionChangedAction.Move)
            {
                Children.Move(args.OldStartingIndex, args.NewStartingIndex);
                InvalidateMeasure();
                return;
            }

            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                Children.Clear();
                InvalidateMeasure();
                return;
            }

            // Remove and Replace both carry OldItems, which are taken out of Children by reference
            // before any new items are placed.
            if (args.OldItems != null)
            {
                foreach (UIControl item in args.OldItems)
                {
                    Children.Remove(item);
                }
            }

            // New items go at their reported index, or are appended when that index is at or past
            // the end. For example, adding at index 3 to a three-item Children calls Add, while
            // index 1 in a four-item list calls Insert(1, item).
            if (args.NewItems != null)
            {
                var position = 0;
                foreach (UIControl item in args.NewItems)
                {
                    if (position + args.NewStartingIndex >= Children.Count)
                        Children.Add(item);
                    else
                        Children.Insert(args.NewStartingIndex + position++, item);
                }
            }

            InvalidateMeasure();
        }
    }
}
