using System;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Civilizations;

namespace Reus.Model
{
    /// <summary>
    /// Anything that sits in a slot of a patch. The slot calls OnAdded and OnRemoved; Patch and Slot
    /// are set between the two.
    /// </summary>
    public abstract class Asset : ISharedSerializableObject, IObstacle
    {
        public event EventHandler<AssetAddedEventArgs> Added;

        /// <summary>
        /// Raised after the subclasses have undone their links, while Patch is still set.
        /// </summary>
        public event EventHandler<AssetRemovedEventArgs> Removed;

        public Patch Patch { get; protected set; }

        public AssetSlot Slot { get; private set; }

        public virtual Vector2 ObstaclePosition
        {
            get { return Slot.PlanetPosition; }
        }

        /// <summary>
        /// An asset blocks no more than its own point unless a subclass says otherwise.
        /// </summary>
        public virtual float ObstacleRadius
        {
            get { return 0f; }
        }

        protected internal virtual void OnAdded(Patch patch, AssetSlot slot, Asset previousAsset)
        {
            Patch = patch;
            Slot = slot;
            var handler = Added;
            if (handler != null) handler(this, new AssetAddedEventArgs(this, previousAsset));
        }

        protected internal virtual void OnRemoved(Asset newAsset)
        {
            var handler = Removed;
            if (handler != null) handler(this, new AssetRemovedEventArgs(this, newAsset));
            Patch = null;
            Slot = null;
        }

        /// <summary>
        /// Empties the slot holding this asset, which runs OnRemoved.
        /// </summary>
        public void Remove()
        {
            if (Slot != null && Slot.Asset == this)
            {
                Slot.Asset = null;
            }
        }

        /// <summary>
        /// Puts another asset in this asset's slot; the slot raises the removed and added events
        /// as a replacement.
        /// </summary>
        public void ReplaceWith(Asset asset)
        {
            Slot.Asset = asset;
        }

        /// <summary>
        /// Subclasses add their own data to the dictionary returned here.
        /// </summary>
        public virtual Token Serialize()
        {
            return new TokenDictionary();
        }

        /// <summary>
        /// Restores what Serialize wrote. The base writes nothing, so it reads nothing; placement
        /// is restored by the slot, which calls OnAdded afterwards.
        /// </summary>
        public virtual void Deserialize(Token token, Planet planet)
        {
        }

        public event EventHandler Deserialized;

        /// <summary>
        /// Subclasses call this once their state is fully restored from a save.
        /// </summary>
        protected void OnDeserialized()
        {
            var handler = Deserialized;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
