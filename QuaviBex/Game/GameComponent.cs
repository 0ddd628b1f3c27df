using System.ComponentModel;

namespace QuaviBex.Game
{
    /// <summary>
    /// Abstract base class for Updateables that are attached to a GameObject.
    /// </summary>
    public abstract class GameComponent
    {
        private bool isLoaded;

        /// <summary>
        /// Defines if we are already loaded.
        /// </summary>
        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        /// <summary>
        /// Defines the GameObject that owns this Updateable.
        /// </summary>
        [Browsable (false)]
        public GameObject Owner
        {
            get;
            private set;
        }

        internal void Attach (GameObject owner)
        {
            // Owner is set before OnAttached, so overrides can already use it.
            Owner = owner;
            OnAttached ();
        }

        protected virtual void OnAttached ()
        {
        }

        internal void Load ()
        {
            // IsLoaded becomes true only after OnLoad returns, so it stays false if OnLoad throws.
            OnLoad ();
            isLoaded = true;
        }

        protected virtual void OnLoad ()
        {

        }

        internal void Unload ()
        {
            // During OnUnload, IsLoaded still reads true.
            OnUnload ();
            isLoaded = false;
        }

        protected virtual void OnUnload ()
        {

        }

        protected internal virtual void AfterLoad ()
        {
        }
    }

}
