using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuaviBex.Collections
{
    /// <summary>
    /// A collection owned by a parent: a child that enters gets the parent through SetParent, one
    /// that leaves gets null. A child belongs to the collection that last set its parent, so one
    /// that has since moved elsewhere keeps its new parent when it leaves here.
    /// </summary>
    public abstract class ChildCollection<TParent, TChild> : Collection<TChild>
        where TParent : class
    {
        protected ChildCollection(TParent parent)
        {
            Parent = parent;
        }

        protected ChildCollection(TParent parent, int capacity)
            : base(new List<TChild>(capacity))
        {
            Parent = parent;
        }

        public TParent Parent { get; private set; }

        protected abstract void SetParent(TChild child, TParent parent);

        protected abstract TParent GetParent(TChild child);

        public void Move(int oldIndex, int newIndex)
        {
            MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        /// The child stays in the collection, so its parent is left as it is.
        /// </summary>
        protected virtual void MoveItem(int oldIndex, int newIndex)
        {
            TChild item = Items[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
        }

        protected override void InsertItem(int index, TChild item)
        {
            SetParent(item, Parent);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, TChild item)
        {
            Detach(this[index]);
            SetParent(item, Parent);
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (TChild child in Items)
                Detach(child);
            base.ClearItems();
        }

        private void Detach(TChild child)
        {
            if (GetParent(child) == Parent)
                SetParent(child, null);
        }
    }
}
