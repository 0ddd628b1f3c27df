/*
 * Maps each animatable property to its composition chain without keeping the property alive.
 * Chains are stored under WeakKeyReference keys but looked up with the property object itself,
 * which relies on the shared WeakKeyComparer to match the two. GarbageCollect later drops entries
 * whose property has been collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuaviBex.Collections;
namespace QuaviBex.Animation
{
    internal class AnimationCompositionChainCollection : IEnumerable<IAnimationCompositionChain>
    {
        private readonly Dictionary<object, IAnimationCompositionChain> compositionChains;
        /// <summary>
        /// One comparer instance serves both the dictionary and every key built in Add, so stored
        /// weak keys and lookups by the raw property are compared the same way.
        /// </summary>
        private readonly WeakKeyComparer<IAnimatableProperty> comparer = new WeakKeyComparer<IAnimatableProperty>(null);

        public AnimationCompositionChainCollection()
        {
            compositionChains = new Dictionary<object, IAnimationCompositionChain>(comparer);
        }

        #region IEnumerable<IAnimationCompositionChain> Members

        public IEnumerator<IAnimationCompositionChain> GetEnumerator()
        {
            return compositionChains.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public bool Remove(IAnimatableProperty key)
        {
            return compositionChains.Remove(key);
        }

        public bool TryGetValue(IAnimatableProperty key, out IAnimationCompositionChain value)
        {
            if (compositionChains.TryGetValue(key, out value))
            {
                return true;
            }

            value = null;
            return false;
        }

        public bool TryGetValue<T>(IAnimatableProperty<T> key, out AnimationCompositionChain<T> value)
        {
            IAnimationCompositionChain baseValue;
            // Fails and yields null when the key is null, has no chain, or its chain was built for
            // a different value type.
            if (key != null && compositionChains.TryGetValue(key, out baseValue) && baseValue is AnimationCompositionChain<T>)
            {
                value = (AnimationCompositionChain<T>) baseValue;
                return true;
            }

            value = null;
            return false;
        }

        public void Add(IAnimationCompositionChain compositionChain)
        {
            if (compositionChain == null)
            {
                throw new ArgumentNullException("compositionChain");
            }

            // Dictionary.Add throws if the comparer judges an existing key equal, so a property
            // can have only one chain here.
            var key = new WeakKeyReference<IAnimatableProperty>(compositionChain.Property, comparer);
            compositionChains.Add(key, compositionChain);
        }

        public void Remove(IAnimationCompositionChain chain)
        {
            IAnimatableProperty key = chain.Property;
            // A chain whose property is already collected cannot be found by property; its entry
            // stays until GarbageCollect runs.
            if (key != null)
            {
                compositionChains.Remove(chain.Property);
            }
        }

        internal void GarbageCollect()
        {
            // Dead keys are gathered first and removed afterwards, because a Dictionary cannot be
            // changed while it is being enumerated. The list is allocated only once a dead key is
            // found.
            List<object> list = null;
            foreach(KeyValuePair<object, IAnimationCompositionChain> kvp in compositionChains)
            {
                var reference = (WeakKeyReference<IAnimatableProperty>)kvp.Key;
                if (!reference.IsAlive)
                {
                    if (list == null)
                    {
                        list = new List<object>();
                    }
                    list.Add(reference);
                } 
            }

            if (list != null)
            {
                foreach(object o in list)
                {
                    compositionChains.Remove(o);
                }
            }
        }         
    }
}
