/*
 * Keeps the ordered list of animation instances that drive one property of type T, and combines
 * them into one value each frame. Update starts a working value from the last snapshot or from the
 * property's base value. Each instance then folds its contribution into that value, in list order.
 * Apply writes the result to the property, or marks the property as no longer animated when the
 * list is empty. Snapshot freezes the current result so that later updates start from it. The
 * traits object does all creating, copying and releasing of values, and the property is held only
 * weakly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuaviBex.Animation.Traits;
namespace QuaviBex.Animation
{
    internal class AnimationCompositionChain<T> : Collection<AnimationInstance<T>>, IAnimationCompositionChain
    {
        
        /// <summary>
        /// Held weakly so that the chain does not keep its property alive. Once the property is
        /// collected, Property returns null and Update, Apply and Snapshot return early.
        /// </summary>
        private readonly WeakReference property = new WeakReference(null);
        private readonly IAnimationValueTraits<T> traits;
        /// <summary>
        /// True while snapshotValue holds a created value that must later be released with Recycle.
        /// </summary>
        private bool hasSnapshot;
        
        /// <summary>
        /// Working result of the last Update. It is created once in the constructor through the
        /// traits and reused every frame, so Update copies into it rather than replacing it.
        /// </summary>
        private T value;
        private T snapshotValue;
        private List<AnimationInstance<T>> invalidInstances = new List<AnimationInstance<T>>();
        
        public AnimationCompositionChain(IAnimatableProperty<T> prop, IAnimationValueTraits<T> traits)
        {
            this.traits = traits;
            property.Target = prop;

            // The starting value serves only as a reference for Create. The float traits ignore it
            // and yield 0.
            T baseValue = prop.HasBaseValue ? prop.BaseValue : prop.AnimationValue;
            traits.Create(ref baseValue, out value);
        }

        #region IList<AnimationInstance> Members

        IEnumerator<AnimationInstance> IEnumerable<AnimationInstance>.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public void Add(AnimationInstance item)
        {
            // Only instances of this chain's value type may join the chain. Any other
            // AnimationInstance, or null, is rejected with ArgumentException, and the other
            // non-generic members below apply the same rule.
            var casted = item as AnimationInstance<T>;
            if (casted == null)
            {
                throw new ArgumentException("item");
            }

            base.Add(casted);
        }

        public new bool Contains(AnimationInstance item)
        {
            var casted = item as AnimationInstance<T>;
            if (casted == null)
            {
                throw new ArgumentException("item");
            }

            return base.Contains(casted);
        }

        public void CopyTo(AnimationInstance[] array, int arrayIndex)
        {
            // Copies through a temporary array of the non-generic type, because the stored list is
            // typed AnimationInstance<T>.
            Items.OfType<AnimationInstance>().ToArray().CopyTo(array, arrayIndex);
        }

        public new bool Remove(AnimationInstance item)
        {
            var casted = item as AnimationInstance<T>;
            if (casted == null)
            {
                throw new ArgumentException("item");
            }

            return base.Remove(casted);
        }

        protected override void RemoveItem(int index)
        {
            // Collection<T>.Remove and RemoveAt both go through this method. That clears the
            // instance's link back to this chain before the item leaves the list.
            AnimationInstance instance = this[index];
            instance.CompositionChain = null;

            base.RemoveItem(index);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public new int IndexOf(AnimationInstance item)
        {
            var casted = item as AnimationInstance<T>;
            if (casted == null)
            {
                throw new ArgumentException("item");
            }

            return base.IndexOf(casted);
        }

        public void Insert(int index, AnimationInstance item)
        {
            var casted = item as AnimationInstance<T>;
            if (casted == null)
            {
                throw new ArgumentException("item");
            }

            base.Insert(index, casted);
        }

        public new AnimationInstance this[int index]
        {
            get { return base[index]; }
            set
            {
                var casted = value as AnimationInstance<T>;
                if (casted == null)
                {
                    throw new ArgumentException("value");
                }

                base[index] = casted;
            }
        }

        #region IAnimationCompositionChain Members

        IAnimatableProperty IAnimationCompositionChain.Property
        {
            get { return (IAnimatableProperty) property.Target; }
        }

        public bool IsValid
        {
            // A chain is worth keeping only while its property is alive and at least one instance
            // still drives it.
            get { return property.Target != null && Items.Count > 0; }
        }

        public void Update(AnimationManager manager)
        {
            // Takes a strong local reference once, so the property cannot be collected partway
            // through the update.
            IAnimatableProperty<T> prop = Property;
            if (prop == null)
            {
                return;
            }

            if (Count == 0)
            {
                return;
            }

            T baseValue;
            // Without a base value, instances compose against a temporary identity value (0 for
            // floats), which is released at the end.
            if (prop.HasBaseValue)
            {
                baseValue = prop.BaseValue;
            }
            else
            {
                traits.Create(ref value, out baseValue);
                traits.SetIdentity(ref baseValue);
            }

            // A snapshot takes precedence over the base value as the starting point. Example with
            // floats: with base 10 and a snapshot of 4, the working value starts at 4; without the
            // snapshot it starts at 10.
            if (hasSnapshot)
            {
                traits.Copy(ref snapshotValue, ref value);
            }
            else
            {
                traits.Copy(ref baseValue, ref value);    
            }

            // Each instance receives the running value as both input and output. Later instances
            // therefore build on the result of earlier ones, and list order decides precedence.
            foreach (AnimationInstance<T> instance in Items)
            {
                instance.GetCurrentValue(ref value, ref baseValue, ref value);
            }

            // Only the temporary created above is recycled; a real base value belongs to the
            // property.
            if (!prop.HasBaseValue)
            {
                traits.Recycle(ref baseValue);
            }
        }

        public void Apply()
        {
            IAnimatableProperty<T> prop = Property;
            if (prop == null)
            {
                return;
            }

            // An empty chain hands the property back: IsAnimated is cleared, and the traits reset
            // the property when it has a base value.
            if (Items.Count > 0)
            {
                Apply(prop);
            }
            else
            {
                Stop(prop);
            }
        }

        private void Stop(IAnimatableProperty<T> property)
        {
            property.IsAnimated = false;
            if (property.HasBaseValue)
            {
                traits.Reset(property);
            }
        }

        private void Apply(IAnimatableProperty<T> property)
        {
            // The value is written through the traits before IsAnimated is set.
            traits.Set(ref value, property);
            property.IsAnimated = true;
        }

        #endregion

        public IAnimatableProperty<T> Property
        {
            get { return (IAnimatableProperty<T>) property.Target; }
        }

        /// <summary>
        /// Releases the snapshot storage and falls back to starting from the base value; it does
        /// nothing when no snapshot exists.
        /// </summary>
        public void CleanupSnapshot()
        {
            if (hasSnapshot)
            {
                traits.Recycle(ref snapshotValue);
                hasSnapshot = false;
            }
        }

        /// <summary>
        /// Freezes the value that later Updates start from: the composed value while instances
        /// exist, otherwise the property's base value. If there is neither, or the property is
        /// gone, any existing snapshot is released.
        /// </summary>
        public void Snapshot()
        {
            IAnimatableProperty<T> prop = Property;
            if (prop == null)
            {
                CleanupSnapshot();
                return;
            }

            if (Items.Count > 0)
            {
                // The snapshot storage is created once and overwritten on later calls.
                if (!hasSnapshot)
                {
                    traits.Create(ref value, out snapshotValue);
                    hasSnapshot = true;
                }

                traits.Copy(ref value, ref snapshotValue);
            }
            else if (prop.HasBaseValue)
            {
                if (!hasSnapshot)
                {
                    traits.Create(ref value, out snapshotValue);
                    hasSnapshot = true;
                }

                T baseValue = prop.BaseValue;
                traits.Copy(ref baseValue, ref snapshotValue);
            }
            else
            {
                CleanupSnapshot();
            }
        }
    }
}
