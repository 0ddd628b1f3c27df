namespace QuaviBex.Particles.Modifiers
{
    using System.ComponentModel;

    /// <summary>
    /// Base implementation for modifiers
    /// </summary>
    public abstract class Modifier : IModifier, INamedObject, INotifyPropertyChanged
    {
        /// <summary>
        /// The name of the modifier
        /// </summary>
        private string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="Modifier"/> class.
        /// </summary>
        public Modifier()
        {
            // use the type's name as the modifier name by default
            this.Name = this.GetType().Name;
        }

        /// <summary>
        /// PropertyChanged event raised when properties change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;

                // Raised on every assignment, even when the name is unchanged. During construction
                // there are no subscribers yet.
                this.InvokePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event
        /// </summary>
        /// <param name="name">The property name</param>
        public void InvokePropertyChanged(string name)
        {
            // Copying the handler to a local means a concurrent unsubscribe between the null check
            // and the call cannot cause a NullReferenceException.
            var p = this.PropertyChanged;
            if (p != null)
            {
                p(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Processes the specified particles
        /// </summary>
        /// <param name="effect">The effect context</param>
        /// <param name="elapsedSeconds">The elapsed time since last processed (in seconds)</param>
        /// <param name="particles">The particles to process</param>
        /// <param name="count">The number of particles to process</param>
        public abstract unsafe void Process(
            EffectContext effect,
            float elapsedSeconds,
            Particle* particles,
            int count);
    }
}
