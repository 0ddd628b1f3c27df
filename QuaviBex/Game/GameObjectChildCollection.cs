/*
 * Child list of a GameObject that keeps each child's Parent in step with membership and raises
 * INotifyCollectionChanged events. The base ChildCollection decides when SetParent runs; this
 * class decides what attaching and detaching do to the child, and reports each insert, remove,
 * move, replace and clear after the base applies it.
 */
using System;
using System.Collections.Specialized;
using QuaviBex.Collections;

namespace QuaviBex.Game
{

    public class GameObjectChildCollection : ChildCollection<GameObject, GameObject>, INotifyCollectionChanged
    {
        public GameObjectChildCollection(GameObject parent) : base(parent)
        {
        }

        public GameObjectChildCollection(GameObject parent, int capacity) : base(parent, capacity)
        {
        }

        protected override void SetParent(GameObject child, GameObject parent)
        {
            // A null parent means the child is leaving: it is destroyed while Parent still points
            // at the old parent, then detached.
            if (parent == null)
            {
                child.DestroyInternal();
                child.Parent = null;
            }
            else if (parent.IsLoaded)
            {
                // Parent is assigned before Initialize runs; a child added to a parent that is not
                // loaded only gets its Parent set.
                child.Parent = parent;
                child.Initialize(parent.Environment);
            }
            else
                child.Parent = parent;
        }

        protected override GameObject GetParent(GameObject child)
        {
            return child.Parent;
        }

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler unsubscribes in between.
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
                handler(this, e);
        }

        protected override void InsertItem(int index, GameObject item)
        {
            base.InsertItem(index, item);
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
            OnCollectionChanged(args);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal because afterwards the index no longer refers to it.
            GameObject removedItem = this[index];
            base.RemoveItem(index);
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index);
            OnCollectionChanged(args);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            GameObject movedItem = this[oldIndex];
            base.MoveItem(oldIndex, newIndex);
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, movedItem, newIndex, oldIndex);
            OnCollectionChanged(args);
        }

        protected override void SetItem(int index, GameObject item)
        {
            GameObject replacedItems = this[index];
            base.SetItem(index, item);
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, replacedItems, index);
            OnCollectionChanged(args);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Reset carries no items, so listeners must reread the whole collection.
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(args);
        }

        #endregion
    }
}
