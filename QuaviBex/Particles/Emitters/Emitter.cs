/*
 * Forms the base of every particle emitter. It holds the release settings (color, speed, scale,
 * rotation, life), the timing and rendering options, and a list of modifiers. Most setters raise
 * PropertyChanged so bound editors refresh. InitializeParticles fills a block of raw particles,
 * taking a position and direction from the subclass's GenerateOffsetAndForce and sampling the
 * release settings for each particle. Emitters can also be linked as each other's VisualEmitter:
 * the target keeps a back-list of its users and sets IsEmitted from it. Clearing Effect detaches
 * every user.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Particles.Modifiers;

namespace QuaviBex.Particles.Emitters
{
    public abstract class Emitter : INamedObject, System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields
        private bool enabled = true;
        private int maxParticleCount = 100;
        private float emissionRate = 10f;
        private TextureName textureName = new TextureName ();
        private float minFrameRate = 30f;
        private Vector2 offset = Vector2.Zero;
        private VariableFloat duration = new VariableFloat ();
        private VariableFloat repeatDelay = new VariableFloat ();
        private VariableFloat startDelay = new VariableFloat ();
        /// <summary>
        /// Emitters whose VisualEmitter is this one. It is kept in step only by the VisualEmitter
        /// setter on those emitters.
        /// </summary>
        private readonly List<Emitter> emittedBy = new List<Emitter> ();
        /// <summary>
        /// Negative components mean an automatic origin, so a new emitter starts with
        /// HasAutoTextureOrigin true.
        /// </summary>
        private Vector2 textureOrigin = new Vector2 (-1f, -1f);
        private int imageWidth = -1;
        #endregion
        #region Constructors
        /// <summary>
        /// Goes through the ReleaseColor setter, so a new emitter's gradient already has its linear
        /// gradient built. Modifiers is assigned only here, so it is never null after construction.
        /// </summary>
        protected Emitter ()
        {
            Modifiers = new ObservableCollection<IModifier> ();
            ReleaseColor = new ColorGradient ();
            ReleaseSpeed = new VariableFloat (0, 25);
            ReleaseScale = new VariableFloat (64, 0);
            ReleaseRotation = new VariableFloat (0, 0);
            Life = new VariableFloat (1, 0);
        }
        #endregion
        #region Properties
        private string name;
        private EmitterBlendMode blendMode;
        bool isEmitted;
        [Category ("General")]
        public string Name {
            get {
                return name;
            }

            set {
                // The uniqueness check runs only once the emitter belongs to an effect, and it
                // skips this emitter itself. Renaming to the current name is therefore allowed,
                // and duplicate names can exist before Effect is set.
                if (Effect != null && Effect.Emitters.Any (e => e != this && e.Name == value))
                    throw new ArgumentException ("The name must be unique");
                name = value;
                InvokePropertyChanged ("Name");
            }
        }

        /// <summary>
        /// The attribute targets the compiler-generated backing field, so subscribers are left out
        /// of binary serialization.
        /// </summary>
        [field : NonSerialized ()]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged (string name)
        {
            if (PropertyChanged != null)
                PropertyChanged (this, new PropertyChangedEventArgs (name));
        }

        [Description ("The origin of the particle in texture space. Set this to -1,-1 to use the center of the texture")]
        [DisplayName ("Texture Origin")]
        [ContentSerializer (Optional = true)]
        [Category ("Rendering")]
        public Vector2 TextureOrigin {
            get {
                return textureOrigin;
            }

            set {
                textureOrigin = value;
                InvokePropertyChanged ("TextureOrigin");
            }
        }

        [ContentSerializerIgnore ()]
        [Browsable (false)]
        public bool HasAutoTextureOrigin {
            get {
                // True when either coordinate is negative, for example (-1, 5).
                return this.textureOrigin.X < 0 || this.textureOrigin.Y < 0;
            }
        }


        private ParticleEffect effect;
        [Browsable (false)]
        [ContentSerializerIgnore ()]
        public ParticleEffect Effect {
            get {
                return effect;
            }

            set {
                effect = value;

                // Each pass sets another emitter's VisualEmitter to null. That setter removes it
                // from this emittedBy, so the count drops by one each time and the loop ends.
                if (effect == null)
                    while (emittedBy.Count > 0)
                        emittedBy[0].VisualEmitter = null;
            }
        }

        [ContentSerializer (Optional = true)]
        public int TextureImageWidth {
            get {
                return imageWidth;
            }

            set {
                imageWidth = value;
            }
        }


        private Emitter visualEmitter;
        private ColorGradient releaseColor;
        [ContentSerializer (Optional = true)]
        [Category ("Initial")]
        [DisplayName ("Color")]
        public ColorGradient ReleaseColor {
            get {
                return releaseColor;
            }

            set {
                releaseColor = value;

                // The value must not be null, because the setter reads it straight away.
                if (!releaseColor.HasLinearGradient)
                    releaseColor.CreateLinearGradient (100);
            }
        }

        [Category ("Initial")]
        [DisplayName ("Speed")]
        [ContentSerializer (Optional = true)]
        public VariableFloat ReleaseSpeed { get; set; }


        [Category ("Initial")]
        [DisplayName ("Scale")]
        [ContentSerializer (Optional = true)]
        public VariableFloat ReleaseScale { get; set; }


        [Description ("The initial rotation angle of a particle in degrees.")]
        [Category ("Initial")]
        [DisplayName ("Rotation")]
        [ContentSerializer (Optional = true)]
        public VariableFloat ReleaseRotation { get; set; }

        [Category ("Initial")]
        [ContentSerializer (Optional = true)]
        public VariableFloat Life { get; set; }

        [ContentSerializer (Optional = true)]
        [Category ("Initial")]
        public Vector2 Offset
        {
            get {
                return offset;
            }

            set {
                offset = value;
                InvokePropertyChanged ("Offset");
            }
        }

        [Browsable (false)]
        public bool Enabled {
            get {
                return enabled;
            }

            set {
                enabled = value;
                InvokePropertyChanged ("Enabled");
            }
        }


        [DefaultValue (30f)]
        [Description ("The minimum frame rate the emitter is processed with. The emitter is triggered at least this many times per second.")]
        [DisplayName ("Minimum Frame Rate")]
        [ContentSerializer (Optional = true)]
        public float MinimumFrameRate {
            get {
                return minFrameRate;
            }

            set {
                minFrameRate = value;
                InvokePropertyChanged ("MinimumFrameRate");
            }
        }


        [ContentSerializer (Optional = true)]
        [DisplayName ("Maximum Particle Count")]
        [DefaultValue (100)]
        [Description ("The maximum number of particles that can be alive at any given time.")]
        public int MaxParticleCount {
            get {
                return maxParticleCount;
            }

            set {
                maxParticleCount = value;
                InvokePropertyChanged ("MaxParticleCount");
            }
        }


        [DefaultValue (10f)]
        [Description ("The number of particles that get emitted per second.")]
        [DisplayName ("Emission Rate")]
        [ContentSerializer (Optional = true)]
        public float EmissionRate {
            get {
                return emissionRate;
            }

            set {
                emissionRate = value;
                InvokePropertyChanged ("EmissionRate");
            }
        }


        [Category ("Emitter")]
        [ContentSerializer (Optional = true)]
        public VariableFloat Duration {
            get {
                return duration;
            }

            set {
                duration = value;
                InvokePropertyChanged ("Duration");
            }
        }


        [Category ("Emitter")]
        [ContentSerializer (Optional = true)]
        public VariableFloat RepeatDelay {
            get {
                return repeatDelay;
            }

            set {
                repeatDelay = value;
                InvokePropertyChanged ("RepeatDelay");
            }
        }


        [ContentSerializer (Optional = true)]
        [Category ("Emitter")]
        public VariableFloat StartDelay {
            get {
                return startDelay;
            }

            set {
                startDelay = value;
                InvokePropertyChanged ("StartDelay");
            }
        }


        [ContentSerializer (Optional = true)]
        [Category ("Rendering")]
        [DisplayName ("Blend Mode")]
        [DefaultValue (EmitterBlendMode.Alpha)]
        public EmitterBlendMode BlendMode {
            get {
                return blendMode;
            }

            set {
                blendMode = value;
                InvokePropertyChanged ("BlendMode");
            }
        }


        [ContentSerializer]
        [DisplayName ("Texture asset name")]
        [Category ("Rendering")]
        public TextureName TextureName {
            get {
                return textureName;
            }

            set {
                textureName = value;
                InvokePropertyChanged ("TextureName");
            }
        }

        [Browsable (false)]
        [ContentSerializer(ElementName ="Modifiers", CollectionItemName="Modifier")]
        public ObservableCollection<IModifier> Modifiers { get; private set; }

        [Category ("Emitter")]
        [TypeConverter ("BelreTra.Design.VisualEmitterTypeConverter, BelreTra.Design")]
        [DefaultValue (null)]
        [ContentSerializer (SharedResource = true, Optional = true, AllowNull = true)]
        public Emitter VisualEmitter {
            get {
                return visualEmitter;
            }

            set {
                // The emitter is unlinked from the old target first. Setting the same emitter
                // again removes and then re-adds it, so it stays in the list once.
                if (visualEmitter != null) {
                    visualEmitter.emittedBy.Remove (this);
                    visualEmitter.IsEmitted = visualEmitter.emittedBy.Count != 0;
                }

                visualEmitter = value;

                if (visualEmitter != null) {
                    visualEmitter.emittedBy.Add (this);
                    // IsEmitted on the target goes true when the list gains this emitter. It goes
                    // false only after the last user is removed.
                    visualEmitter.IsEmitted = visualEmitter.emittedBy.Count != 0;
                }

                InvokePropertyChanged ("VisualEmitter");
            }
        }

        [Browsable (false)]
        public bool IsEmitted {
            get {
                return isEmitted;
            }

            private set {
                isEmitted = value;
                InvokePropertyChanged ("IsEmitted");
            }
        }
        #endregion
        #region Methods
        public abstract void GenerateOffsetAndForce (TimeSpan time, out Vector2 offset, out Vector2 force);

        /// <summary>
        /// Walks count structs from the pointer; a count of zero or less touches none. Each
        /// particle draws its own independent samples.
        /// </summary>
        public virtual unsafe void InitializeParticles (Particle* particles, int count, TimeSpan time)
        {
            for (Particle* particle = particles; particle<particles+count;particle++) {

                Vector2 position, velocity;
                // The subclass supplies the spawn position and a direction vector, which is then
                // scaled by the sampled speed.
                GenerateOffsetAndForce (time, out position, out velocity);

                // The emitter-wide Offset field is added to the generated position.
                particle->Position = position + offset;
                particle->Scale = new Vector2 (ReleaseScale.Sample ());
                // One life sample feeds both fields, so a particle starts with its full time to
                // live.
                particle->TotalTimeToLive = particle->TTL = Life.Sample ();
                // The gradient is looked up at a random position for each particle.
                particle->Color = ReleaseColor [RandomHelper.NextFloat ()].ToVector4 ();
                particle->Velocity = velocity * ReleaseSpeed.Sample ();
                particle->Momentum = Vector2.Zero;
                // Rotation is sampled in degrees and stored in radians.
                particle->Rotation = MathHelper.ToRadians (ReleaseRotation.Sample ());
                // Picks any non-negative int; the texture index is reduced from this value
                // elsewhere.
                particle->TextureIndex = RandomHelper.NextInt32 (0, int.MaxValue);
            }
        }
        #endregion
        public override string ToString ()
        {
            // Returns null while no name has been set.
            return this.Name;
        }
    }
}
