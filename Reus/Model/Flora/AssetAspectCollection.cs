using System;
using Reus.Model.Aspects;
using QuaviBex.Collections;

namespace Reus.Model.Flora
{
    /// <summary>
    /// Defines a collection of <see cref="Aspect"/> instances attached to a <see cref="NatureAsset"/>.
    /// </summary>
    public class AssetAspectCollection : ChildCollection<NatureAsset, Aspect>
    {
        /// <summary>
        /// Occurs when an item is added to the collection.
        /// </summary>
        public event EventHandler<AspectEventArgs> Added;

        /// <summary>
        /// Occurs when the collection has changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetAspectCollection"/> class.
        /// </summary>
        /// <param name="parent">The parent <see cref="NatureAsset"/> of the collection.</param>
        public AssetAspectCollection(NatureAsset parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Gets the parent of the specified aspect.
        /// </summary>
        /// <param name="child">The aspect of which to get the parent.</param>
        /// <returns>The parent of the specified aspect.</returns>
        protected override NatureAsset GetParent(Aspect child)
        {
            // The owning asset is read from the aspect itself, so an aspect belongs to the
            // collection that last set its Asset.
            return child.Asset;
        }

        /// <summary>
        /// Sets the parent of the specified aspect.
        /// </summary>
        /// <param name="child">The aspect of which to set the parent.</param>
        /// <param name="parent">The parent to set.</param>
        protected override void SetParent(Aspect child, NatureAsset parent)
        {
            // An active aspect refuses an Asset change, so it must be deactivated before being
            // detached; its handle's boosts are removed at that point.
            if (parent == null && child.IsActive)
                child.Deactivate();

            child.Asset = parent;
        }

        /// <summary>
        /// Inserts the specified aspect at the given index in the collection.
        /// </summary>
        /// <param name="index">The index at which to insert the aspect.</param>
        /// <param name="item">The aspect to insert.</param>
        protected override void InsertItem(int index, Aspect item)
        {
            // A full collection drops the insert silently, with no exception and no Added or
            // Changed event, so callers cannot rely on the item being present afterwards.
            if (Count == Parent.Definition.MaximumAspects)
                return;

            // The item is stored and parented before Added is raised, so handlers already see it
            // in the collection with its Asset set.
            base.InsertItem(index, item);

            var handler = Added;
            var args = new AspectEventArgs(item);
            if (handler != null)
                handler(this, args);

            // Changes to the aspect's activation state are forwarded as Changed for as long as it
            // stays in the collection.
            item.Activated += OnGeneActivated;
            item.Deactivated += OnGeneDeactivated;

            OnChanged();
        }

        /// <summary>
        /// Called when a gene in the collection was deactivated.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void OnGeneDeactivated(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Called when a gene in the collection was activated.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void OnGeneActivated(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Removes the aspect at the given index from the collection.
        /// </summary>
        /// <param name="index">The index from which to remove an aspect.</param>
        protected override void RemoveItem(int index)
        {
            // The item is read before removal so its handlers can still be detached; otherwise a
            // removed aspect would keep raising Changed on this collection.
            var item = this[index];

            item.Activated -= OnGeneActivated;
            item.Deactivated -= OnGeneDeactivated;
            
            base.RemoveItem(index);

            OnChanged();
        }

        /// <summary>
        /// Called when the collection has changed.
        /// </summary>
        private void OnChanged()
        {
            // The delegate is copied first so an unsubscribe on another thread cannot null it
            // between the check and the call.
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
