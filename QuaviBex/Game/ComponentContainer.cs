/*
 * Holds the components attached to one GameObject and drives their load lifecycle. Components may
 * be added or removed only while the container is unregistered. LoadComponents calls Load on each
 * component in insertion order and marks the container registered, and AfterLoadComponents runs a
 * second pass. UnloadComponents calls Unload and clears the flag, so edits are allowed again.
 * Lookups match by runtime type, including base classes and interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace QuaviBex.Game
{
    public class ComponentContainer : IEnumerable<GameComponent>
    {
        public GameObject Owner
        {
            get { return owner; }
        }
        
        private readonly List<GameComponent> components = new List<GameComponent>();
        /// <summary>
        /// True between LoadComponents and UnloadComponents; the asserts use it to guard the
        /// component list.
        /// </summary>
        private bool registered;
        private GameObject owner;

        internal ComponentContainer(GameObject owner)
        {
            this.owner = owner;
        }

        public void AddComponent(GameComponent component)
        {
            Trace.Assert(!registered, "Cannot add a component once the object is already registered.");

            components.Add(component);
            // The component is attached to the owner as soon as it joins the list.
            component.Attach(Owner);
        }
        public void RemoveComponent(GameComponent component)
        {
            Trace.Assert(!registered, "Cannot remove a component once the object is already registered.");
            
            components.Remove(component);
        }

        public bool HasComponent(Type type)
        {
           // IsInstanceOfType also matches subclasses and implemented interfaces, so asking for a
           // base type finds derived components.
           return components.Find(type.IsInstanceOfType) != null;
        }

        public bool HasComponent<T>()
        {
            return components.OfType<T>().Any();
        }

        public T FindComponent<T>()
        {
            // Returns the earliest added match, or default(T) when there is none.
            return components.OfType<T>().FirstOrDefault();
        }

        public GameComponent FindComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public IEnumerable<T> FindComponents<T>()
        {
            return components.OfType<T>();
        }
        
        public IEnumerable<GameComponent> FindComponents(Type type)
        {
            return components.Where(type.IsInstanceOfType);
        }

        internal void LoadComponents()
        {
            Trace.Assert(!registered, "Cannot register components twice.");
            foreach (GameComponent component in components)
            {
                component.Load();
            }
            // The flag is set only after every Load call has returned.
            registered = true; 
        }

        internal void UnloadComponents()
        {
            Trace.Assert(registered, "Cannot unregister components if they are not registered.");
            foreach (GameComponent component in components)
            {
               component.Unload();
            }
            registered = false;
        }

        /// <summary>
        /// Not guarded by the registered flag; it simply calls AfterLoad on each component in list
        /// order.
        /// </summary>
        protected internal void AfterLoadComponents()
        {
            foreach (GameComponent component in components)
            {
                component.AfterLoad();
            }
        }

        #region IEnumerable<GameComponent> Members

        public IEnumerator<GameComponent> GetEnumerator()
        {
            return components.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
