/*
 * Runs animations as instances created from timelines; each one is started through a transition
 * object that is kept in a list and initialized with the manager. An instance enters the active
 * list only through the internal AddAnimationInstance, which also places it in the composition
 * chain for its property. Update advances every active instance's time, then updates each
 * transition, then updates each composition chain, either in parallel or serially depending on
 * IsMultithreaded. Apply then has each chain write its result, and prunes invalid chains and
 * finished, invalid or chainless instances. RemoveAnimationInstance also drops the instance's
 * transitions and detaches it from its chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Transitions;

namespace QuaviBex.Animation
{
    public class AnimationManager : IAnimationService
    {
        public bool IsMultithreaded { get; set; }
        /// <summary>
        /// Instances advanced on each Update; this list is also the lock object for both
        /// StartAnimation overloads and StopAnimation.
        /// </summary>
        readonly List<AnimationInstance> activeAnimations = new List<AnimationInstance>();
        readonly List<AnimationTransition> activeTransitions = new List<AnimationTransition>();
        readonly AnimationCompositionChainCollection compositionChains = new AnimationCompositionChainCollection();
        /// <summary>
        /// Scratch buffers reused by SetSingularActiveAnimationInstance and cleared at its end.
        /// </summary>
        readonly List<IAnimatableProperty> tempAnimatedProperties = new List<IAnimatableProperty>();
        readonly List<AnimationInstance> tempAnimationInstances = new List<AnimationInstance>();

        public AnimationManager()
        {
            IsMultithreaded = true;
        }

        public AnimationController StartAnimation(ITimeline timeline, IAnimatableProperty property, AnimationTransition transition = null)
        {
            AnimationInstance anim;
            AnimationController result;
            lock (activeAnimations)
            {
                if (timeline == null)
                {
                    throw (new ArgumentNullException("timeline"));
                }

                if (property == null)
                {
                    throw (new ArgumentNullException("property"));
                }

                // A fresh instance is created for each call and bound to the one property, then
                // handed to a transition; the returned controller wraps that instance.
                anim = timeline.CreateInstance();
                anim.AssignSingleProperty(property);

                AddAnimationInstance(anim, transition);

                result = new AnimationController(this, anim);
            }
            return result;
        }

        /// <summary>
        /// Starts an animation
        /// </summary>
        /// <param name="timeline">The timeline that describes the animation</param>
        /// <param name="transition">How multiple animations on the same property should interact</param>
        /// <returns>A controller object to control the animation</returns>
        public AnimationController StartAnimation(ITimeline timeline, IAnimatableObject animatableObject, AnimationTransition transition = null)
        {
            AnimationInstance anim;
            AnimationController result;
            lock (activeAnimations)
            {
                anim = timeline.CreateInstance();
                anim.AssignSingleObject(animatableObject);

                AddAnimationInstance(anim, transition);
                result = new AnimationController(this, anim);
            }

            return result;
        }


        private void AddAnimationInstance(AnimationInstance animInstance, AnimationTransition transition)
        {
            // Without a transition, a SnapshotAndReplace is used. The instance is assigned before
            // Initialize runs, so the transition already knows its instance when it is initialized
            // with the manager.
            if (transition == null)
            {
                transition = new SnapshotAndReplace();
            }

            transition.AnimationInstance = animInstance;
            AddAnimationTransition(transition);
        }

        private void AddAnimationTransition(AnimationTransition transition)
        {
            activeTransitions.Add(transition);
            transition.Initialize(this);
        }

        public void StopAnimation(IAnimatableProperty property)
        {
            lock (activeAnimations)
            {
                IAnimationCompositionChain chain;
                // Stopping removes every instance in the property's chain and then the chain
                // itself; a property with no chain is left as it is.
                if (compositionChains.TryGetValue(property, out chain))
                {
                    RemoveCompositionChain(chain);
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            // With no active instances, this early return skips the transition and chain updates
            // too.
            if (activeAnimations.Count == 0)
            {
                return;
            }

            if (IsMultithreaded)
            {
                //update animation chains in parallel
                var activeAnimationsArray = activeAnimations.ToArray();
                // Instances are advanced over a copy of the list, and transitions then update one
                // at a time between the two parallel phases.
                Parallel.ForEach(activeAnimationsArray, (anim) => UpdateAnimationInstance(anim, gameTime.ElapsedGameTime));

                UpdateAnimationTransitions();

                //update composition chains in parallel
                var compositionChainsArray = compositionChains.ToArray();
                Parallel.ForEach(compositionChainsArray, (chain) => chain.Update(this));

            }
            else
            {
                //update animation instances
                foreach (var animInstance in activeAnimations)
                {
                    animInstance.AdvanceTime(gameTime.ElapsedGameTime);
                }

                UpdateAnimationTransitions();

                //update composition chains
                foreach (var chain in compositionChains)
                {
                    chain.Update(this);
                }
            }
        }

        private void UpdateAnimationInstance(AnimationInstance anim, TimeSpan elapsedGameTime)
        {
            anim.AdvanceTime(elapsedGameTime);
        }

        void UpdateAnimationTransitions()
        {
            // Iterating over a snapshot lets a transition's Update add or remove transitions
            // without breaking this loop.
            var transitions = activeTransitions.ToArray();
            foreach (var transition in transitions)
            {
                transition.Update(this);
            }
        }

        public void Apply()
        {
            //apply composition chains
            ApplyActiveCompositionChains();

            // Every chain applies whether valid or not; invalid chains are removed only afterward,
            // and dead instances after that.
            RemoveDeadCompositionChains();
            RemoveDeadAnimationInstances();
        }

        public int ActiveAnimations { get { return activeAnimations.Count; } }

        void ApplyActiveCompositionChains()
        {
            foreach (var chain in compositionChains.ToArray())
            {
                chain.Apply();
            }
        }

        void RemoveDeadCompositionChains()
        {
            // Dead chains are gathered into a list first because RemoveCompositionChain changes
            // the collection being queried.
            var deadChains = compositionChains.Where(chain => !chain.IsValid).ToList();
            foreach (var chain in deadChains)
            {
                RemoveCompositionChain(chain);
            }
            compositionChains.GarbageCollect();
        }

        /// <summary>
        /// Each instance is removed from the manager before the chain itself is removed. A copy is
        /// walked, since each removal also takes the instance out of the chain.
        /// </summary>
        void RemoveCompositionChain(IAnimationCompositionChain chain)
        {
            foreach (var animation in chain.ToList())
            {
                RemoveAnimationInstance(animation);
            }
            compositionChains.Remove(chain);
        }

        internal AnimationCompositionChain<T> GetCompositionChain<T>(IAnimatableProperty<T> property, Traits.IAnimationValueTraits<T> traits, bool create)
        {
            AnimationCompositionChain<T> result;
            // A new chain is made and registered only when none exists for the property and create
            // is true; otherwise the lookup result is returned as it is.
            if (!compositionChains.TryGetValue(property, out result))
            {
                if (create)
                {
                    result = new AnimationCompositionChain<T>(property, traits);
                    compositionChains.Add(result);
                }
            }
            return result;
        }

        internal void AddAnimationInstance(AnimationInstance instance, AnimationTransitionMode transitionMode, AnimationInstance previous = null)
        {
            // Rejects null, an instance already in the active list, and one whose IsValid is
            // false; the instance is listed before it joins the chain with the given mode and
            // previous instance.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            if (activeAnimations.Contains(instance))
            {
                throw new ArgumentException("instance has already been added to the animation manager");
            }

            if (!instance.IsValid)
            {
                throw new ArgumentException("instance");
            }

            activeAnimations.Add(instance);
            instance.AddToCompositionChain(this, transitionMode, previous);
        }

        internal void RemoveDeadAnimationInstances()
        {
            // The candidates are copied with ToList because each removal edits activeAnimations.
            // Only instances in the RemoveMe state get OnAnimationFinished; invalid or chainless
            // ones are dropped without it.
            foreach (var anim in activeAnimations.Where(anim => !anim.IsValid || anim.State == AnimationInstance.AnimationState.RemoveMe || anim.CompositionChain == null).ToList())
            {
                if (anim.State == AnimationInstance.AnimationState.RemoveMe)
                {
                    anim.OnAnimationFinished();
                }
                this.RemoveAnimationInstance(anim);
            }
        }

        internal void RemoveAnimationInstance(AnimationInstance instance)
        {
            if (!activeAnimations.Contains(instance))
            {
                return; // already removed (or never added)
            }
            // The instance leaves the list before its transitions and chain are torn down, so a
            // repeat call for it returns at the Contains check.
            activeAnimations.Remove(instance);

            //remove the transition associated with this animation
            RemoveAnimationTransition(instance);
            //remove it from the composition chain
            instance.RemoveFromCompositionChain(this);
        }

        internal void RemoveAnimationTransition(AnimationTransition transition)
        {
            // Destroy runs only when the transition was actually in the list, so removing it twice
            // destroys it only once.
            if (activeTransitions.Remove(transition))
            {
                transition.Destroy(this);
            }
        }

        void RemoveAnimationTransition(AnimationInstance instance)
        {
            //for each index in the active transitions list
            for (var i = activeTransitions.Count - 1; i >= 0; --i)
            {
                //do not index out of bounds
                if (i >= activeTransitions.Count)
                    continue;
                // Walking from the end keeps the indices below i valid after a removal; the check
                // above covers the list shrinking by more than one if Destroy removes further
                // transitions.
                var transition = activeTransitions[i];
                if (transition.AnimationInstance == instance)
                {
                    RemoveAnimationTransition(transition);
                }
            }
        }

        /// <summary>
        /// Stops all animations of the properties animated by the target animation instance
        /// </summary>
        /// <param name="animationInstance">The animation instance whose animated properties</param>
        public void SetSingularActiveAnimationInstance(AnimationInstance animationInstance)
        {
            // Each chain for one of the instance's properties is scanned from index 0 up to the
            // first entry whose root is the given instance. The roots of all entries before it are
            // collected once each and removed only after the scan, so no chain is edited while it
            // is read. For a chain whose roots are A, B, T, C, instances A and B are removed and C
            // stays; if T's root never appears, every root in that chain is removed.
            animationInstance.GetAnimatedProperties(tempAnimatedProperties);

            foreach (var prop in tempAnimatedProperties)
            {
                IAnimationCompositionChain chain;
                if (compositionChains.TryGetValue(prop, out chain))
                {
                    //start at the end and erase each animation until we've reached the target animation instance
                    for (var i = 0; i < chain.Count; ++i)
                    {
                        var curAnim = chain[i];
                        var root = curAnim.GetRoot();
                        if (root == animationInstance)
                            break;

                        if (!tempAnimationInstances.Contains(root))
                            tempAnimationInstances.Add(root);
                    }
                }
            }

            foreach (var anim in tempAnimationInstances)
            {
                RemoveAnimationInstance(anim);
            }

            tempAnimationInstances.Clear();
            tempAnimatedProperties.Clear();
        }

    }
}
