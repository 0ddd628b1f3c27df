/*
 * Holds a particle effect's emitters in an observable collection and keeps each emitter's Effect
 * reference pointing at the owning effect. The private Emitters setter, used by the constructor,
 * marks the emitters already in the assigned collection. It also subscribes to the collection so
 * that emitters added later get the same reference.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;

using QuaviBex.Particles.Emitters;
using System.ComponentModel;
using Microsoft.Xna.Framework.Content;


namespace QuaviBex.Particles
{
    /// <summary>
    /// Coordinates emitters and is used to create particle effects.
    /// </summary>
    public class ParticleEffect : INotifyPropertyChanged, INamedObject
    {
        #region Fields
        private string name;
        private ObservableCollection<Emitter> emitters;
        #endregion

        #region Properties
        [Browsable(false)]
        [ContentSerializer(ElementName = "Emitters", CollectionItemName = "Item")]
        public ObservableCollection<Emitter> Emitters
        {
            get { return this.emitters; }
            private set
            {
                this.emitters = value;
                // Subscribing here means any emitter later added to this collection is handed to
                // OnCollectionChanged and gets its Effect set.
                this.emitters.CollectionChanged += OnCollectionChanged;

                foreach (var emitter in this.emitters)
                    emitter.Effect = this;
            }
        }
        #endregion

        #region Constructor
        public ParticleEffect()
        {
            this.Emitters = new ObservableCollection<Emitter>();
        }
        #endregion

        #region Event Handlers
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items are handled, so a removed emitter keeps its Effect reference. A
            // Reset notification carries no NewItems, so nothing is marked then.
            if (e.NewItems != null)
                foreach (Emitter emitter in e.NewItems)
                    emitter.Effect = this;
        }
        #endregion

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged(string name)
        {
            var e = this.PropertyChanged;
            if (e != null)
            {
                e(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// Name is left out of content serialization, so a loaded effect's Name comes from whatever
        /// code assigns it, not from the content data.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Optional lets content that lacks KeepLocal still load, in which case the property stays
        /// false.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [DefaultValue(false)]
        public bool KeepLocal { get; set; }
    }
}
