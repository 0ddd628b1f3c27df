/*
 * A named object in a game environment that owns child objects, a property set and a component
 * container, and exposes its properties for animation. Initialize registers it with an
 * environment, loads its components, then its children, and then fires Loaded. Destroy either goes
 * through the parent's child collection or unloads the object directly. Unloading runs in reverse:
 * children first, then components, then deregistration. Property reads and writes pass straight to
 * the property collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuaviBex.Animation;
using QuaviBex.Collections;
using QuaviBex.Extensions;

namespace QuaviBex.Game
{
    public class GameObject : IAnimatableObject, INamedObject
    {
        /// <summary>
        /// Static counter used only to build default names such as GameObject1 and GameObject2.
        /// </summary>
        private static int nextGameObjectId;

        private readonly GameObjectChildCollection children;
        private readonly GamePropertyCollection properties;
        private readonly ComponentContainer components;

        public event EventHandler ParentChanged;

        public event EventHandler Loaded;
        public event EventHandler Unloaded;

        private void InvokeLoaded(EventArgs e)
        {
            EventHandler handler = Loaded;

            if (handler != null)
                handler(this, e);
        }

        private void InvokeUnloaded(EventArgs e)
        {
            EventHandler handler = Unloaded;

            if (handler != null)
                handler(this, e);
        }

        internal IndexedListNode<GameObject> environmentEntry;

        [Browsable(false)]
        public GamePropertyCollection Properties { get { return this.properties; } }

        [Browsable(false)]
        public ComponentContainer Components { get { return this.components; } }

        [Browsable(false)]
        public GameEnvironment Environment { get; private set; }

        private GameObject template;
        public GameObject Template
        {
            get { return this.template; }
            set
            {
                if (this.template == value)
                    return;

                this.template = value;
                this.OnTemplateChanged();
            }
        }

        private GameObject parent;
        public GameObject Parent
        {
            get { return this.parent; }
            internal set
            {
                // Setting the same parent again does nothing, so OnParentChanged and ParentChanged
                // fire only on an actual change.
                if (this.parent == value)
                    return;

                this.parent = value;
                this.OnParentChanged();
            }
        }

        public GameObjectChildCollection Children { get { return this.children; } }

        public string Name { get; set; }

        private bool isLoaded;
        [Browsable(false)]
        public bool IsLoaded { get { return this.isLoaded; } }

        public T GetValue<T>(string propertyName)
        {
            return this.Properties.GetValue<T>(propertyName);
        }

        public T GetValue<T>(GamePropertyMetadata<T> property)
        {
            return this.Properties.GetValue<T>(property);
        }
        public T GetValue<T>(int id)
        {
            return this.Properties.GetValue<T>(id);
        }

        public void SetValue<T>(GamePropertyMetadata<T> property, T value)
        {
            this.Properties.SetValue<T>(property, value);
        }
        public void SetValue<T>(int id, T value)
        {
            this.Properties.SetValue<T>(id, value);
        }
        public void SetValue<T>(string name, T value)
        {
            this.Properties.SetValue<T>(name, value);
        }

        public virtual IEnumerable<IAnimatableProperty> GetAnimatableProperties()
        {
            // Walks every registered property id from 0 and reads the database count on each step.
            // A property registered before or during enumeration is therefore included.
            for (int i = 0; i < GamePropertyDatabase.Count; i++)
                yield return this.Properties.Get(i).AsAnimatable;
        }

        public virtual IAnimatableProperty<T> GetAnimatableProperty<T>(string name)
        {
            return Properties.Get<T>(name);
        }


        public GameObject()
        {
            this.children = new GameObjectChildCollection(this);
            this.properties = new GamePropertyCollection(this);
            this.components = new ComponentContainer(this);

            // The default name joins the runtime type name and the next counter value, so a first
            // Player is named Player1. The name constructor overwrites it but still uses up a
            // number.
            this.Name = this.GetType().Name + (++nextGameObjectId);
        }

        public GameObject(string name)
            : this()
        {
            this.Name = name;
        }

        public void Initialize(GameEnvironment environment)
        {
            this.Load(environment);
        }
     

        private void Load(GameEnvironment environment)
        {
            // Loading twice is rejected. Unload clears isLoaded, so the object can be loaded again
            // afterwards.
            if (environment == null)
                throw new ArgumentNullException("environment");
            if (this.isLoaded)
                throw new Exception("The GameObject is already loaded.");

            this.Environment = environment;
            // The object is listed in the environment before PreLoad and component loading run.
            this.Environment.Objects.Add(this);

            this.PreLoad();
            this.Components.LoadComponents();
            this.Components.AfterLoadComponents();

            // The object is marked loaded before its children and OnLoad run, so they see IsLoaded
            // as true.
            this.isLoaded = true;

            this.children.Foreach(child =>
            {
                // Each child loads into the same environment. A child that is already loaded
                // throws here, which stops the remaining children.
                child.Load(environment);
            });

            this.OnLoad();
            this.InvokeLoaded(EventArgs.Empty);
        }

        private void Unload()
        {
            if (!isLoaded)
                return;

            // OnUnload runs while the environment and components are still in place. Children
            // unload before this object's components, the reverse of loading.
            this.OnUnload();

            this.Children.Foreach(child =>
            {
                child.Unload();
            });

            this.Components.UnloadComponents();
            this.Environment.Objects.Remove(this);
            this.Environment = null;
            this.isLoaded = false;

            this.InvokeUnloaded(EventArgs.Empty);
        }

        public void Destroy()
        {
            // A child is removed through its parent's collection; only a root object unloads
            // directly here.
            if (this.Parent != null)
                this.Parent.Children.Remove(this);
            else
                DestroyInternal();
        }

        internal void DestroyInternal()
        {
            if (this.IsLoaded)
                this.Unload();
        }

        protected virtual void PreLoad()
        {

        }

        protected virtual void OnLoad()
        {

        }

        protected virtual void OnUnload()
        {

        }

        protected virtual void OnTemplateChanged()
        {

        }

        protected virtual void OnParentChanged()
        {
            // Overrides should call the base so that ParentChanged keeps firing.
            var handler = ParentChanged;

            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
