/*
 * Pairs an asset name with the object a ContentManager loaded for it. The generic handle does the
 * typed load and typed access, while the base handle stores the untyped value and raises Changed.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Content
{
    public abstract class AssetHandle : IAssetHandle
    {
        /// <summary>
        /// Filled by Load in the generic subclass and read by both the untyped and typed Asset
        /// properties.
        /// </summary>
        protected object asset;

        public event EventHandler<EventArgs> Changed;

        internal abstract void Load (ContentManager contentManager);

        internal void InvokeChanged (EventArgs e)
        {
            // Invoking a local copy avoids a null delegate if the last handler unsubscribes
            // between the check and the call.
            EventHandler<EventArgs> changed = Changed;
            if (changed != null)
                changed (this, e);
        }

        internal AssetHandle (string name)
        {
            Name = name;
        }

        /// <summary>
        /// Name of the Asset (used with the ContentManager).
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// The Asset's value.
        /// </summary>
        public object Asset
        {
            get { return asset; }
        }

        /// <summary>
        /// Last write time of the asset (if known).
        /// </summary>
        public DateTime LastWriteTime
        {
            get;
            internal set;
        }
    }

    public sealed class AssetHandle<T> : AssetHandle
    {
        internal AssetHandle (string name)
            : base (name)
        {
        }

        public new T Asset
        {
            // Before Load, a null asset makes this cast throw for value types and return null for
            // reference types.
            get { return (T) asset; }
        }

        internal override void Load (ContentManager contentManager)
        {
            // Load only stores the result; it does not raise Changed.
            asset = contentManager.Load<T> (Name);
        }

        public static implicit operator T (AssetHandle<T> handle)
        {
            // A handle can be passed wherever a T is expected, returning the currently loaded
            // asset.
            return handle.Asset;
        }
    }
}
