/*
 * Shows one civilization block as a building sprite on the planet surface and keeps that sprite,
 * its particles and its sounds in step with the block model. OnLoad fetches the animation and
 * audio services, subscribes to the model's rank and decay events and the civilization's rumble
 * event, then builds the sprite through MakeBuilding; OnUnload removes those subscriptions and
 * stops any playing fire sound. A rank change rebuilds the building, a decay change swaps sprite
 * and effects by threshold, and a rumble plays a shear wobble, a damage effect and a shake sound.
 * Whenever the sprite changes, the Building child is replaced rather than modified.
 */
namespace Reus.View.Civilizations
{
    using System;
    using Reus.View.Common;
    using Reus.View.Components;
    using Microsoft.Xna.Framework;
    using Reus.Model;
    using Reus.Model.Civilizations;
    using Reus.View.Components;
    using QuaviBex;
    using QuaviBex.Animation;
    using QuaviBex.Animation.Easing;
    using QuaviBex.Audio;
    using QuaviBex.Game;
    using QuaviBex.Game2D;

    internal class BlockRepresentation : GameObject, IRepresentation<Block>
    {
        private AudioManager audioManager;
        private SoundEventInstance fireSound;
        private BuildingVisual buildingVisual;
        private IAnimationService animationService;
        private GameObject particle;
        private bool isBurning;
        private bool isRubble;
        private SurfacePositionComponent surfacePositionComponent;

        public Block Model { get; private set; }

        /// <summary>
        /// Setting true creates a fire sound at the block's world position and plays it when an
        /// audio manager exists; setting false stops that sound and drops it. Assigning the current
        /// value returns early, so repeated decay updates in the same band do not restart the
        /// sound.
        /// </summary>
        public bool IsBurning
        {
            get => this.isBurning;
            set
            {
                if (this.isBurning == value)
                {
                    return;
                }

                this.isBurning = value;

                if (this.isBurning)
                {
                    // we started burning
                    if (this.audioManager != null)
                    {
                        // A new sound instance is created on each transition into burning, placed
                        // at the position the block has at that moment.
                        this.fireSound = this.audioManager.CreateEvent("GNT_Sounds", "Buildings/Fire");
                        this.fireSound.Position =
                            new Vector3(this.surfacePositionComponent.WorldPosition, 0);
                        this.fireSound.Play();
                    }
                }
                else
                {
                    if (this.fireSound != null)
                    {
                        if (this.fireSound.IsPlaying)
                        {
                            this.fireSound.Stop();
                        }

                        this.fireSound = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only the change to true has an effect: it plays a one-shot destroyed sound at the
        /// block's position. Because of the early return, the sound plays once per transition into
        /// rubble, not on every decay update.
        /// </summary>
        public bool IsRubble
        {
            get => this.isRubble;
            set
            {
                if (this.isRubble == value)
                {
                    return;
                }

                this.isRubble = value;

                if (this.isRubble)
                {
                    // we destructed
                    if (this.audioManager != null)
                    {
                        this.audioManager
                            .PlayEventFireAndForget3D("GNT_Sounds", "Buildings/Destroyed",
                                new Vector3(this.surfacePositionComponent.WorldPosition, 0), Vector3.Zero);
                    }
                }
            }
        }

        public GameObject Building = new();
        private GameObject subFront = new();
        private GameObject subBack = new();
        private GameObject prop1 = new();
        private GameObject prop2 = new();
        private GameObject prop3 = new();

        /// <summary>
        /// Places the block on its patch through a SurfacePositionComponent built from the
        /// patch-relative X of PatchPosition and its Y. It also gives the block the city building
        /// scale, which MakeBuilding may later mirror.
        /// </summary>
        public BlockRepresentation(Block block)
        {
            this.Model = block;
            this.Components.AddComponent(
                this.surfacePositionComponent = new SurfacePositionComponent(
                    this.Model.Patch.GetRelativeCoordinate(this.Model.PatchPosition.X), this.Model.PatchPosition.Y));
            this.Properties.SetValue(Spatial2D.ScalePropertyMeta, GameScale.CityBuildings);
        }

        /// <summary>
        /// Unsubscribes the same three handlers that OnLoad attached, so the model and civilization
        /// stop calling into an unloaded representation.
        /// </summary>
        protected override void OnUnload()
        {
            this.Model.PropertyChanged[BlockProperties.Rank] -= this.OnRankChanged;
            this.Model.PropertyChanged[BlockProperties.StateOfDecay] -= this.OnStateOfDecayChanged;
            this.Model.Civilization.BuildingRumbled -= this.OnBuildingRumbled;

            if (this.fireSound != null)
            {
                if (this.fireSound.IsPlaying)
                {
                    this.fireSound.Stop();
                }
            }

            base.OnUnload();
        }

        protected override void OnLoad()
        {
            // Services are fetched before MakeBuilding runs, because MakeBuilding reads
            // animationService to start the pop-in animation.
            this.animationService = this.Environment.Services.GetService<IAnimationService>();
            this.audioManager = this.Environment.Services.GetService<AudioManager>();

            this.Model.PropertyChanged[BlockProperties.Rank] += this.OnRankChanged;
            this.Model.PropertyChanged[BlockProperties.StateOfDecay] += this.OnStateOfDecayChanged;

            this.Model.Civilization.BuildingRumbled += this.OnBuildingRumbled;

            this.MakeBuilding();

            base.OnLoad();
        }

        /// <summary>
        /// Builds a shear wobble with a keyframe every 0.025 across e.duration, following a sine of
        /// four cycles per unit. A duration of 1 gives about 41 keyframes. At f = 0.0625 the sine
        /// is 1, so the shear is (0.05, -0.1) times the chosen direction.
        /// </summary>
        private void OnBuildingRumbled(object sender, RumbleBuildingsEventArgs e)
        {
            if (this.animationService != null)
            {
                Vector2KeyFrameAnimation anim = new();

                // A random sign picks the wobble direction for this rumble.
                int clockWise = RandomHelper.NextBool() ? -1 : 1;

                for (float f = 0; f <= e.duration; f += 0.025f)
                {
                    float speed = (float)Math.Sin(MathHelper.TwoPi * f * 4);
                    anim.KeyFrames.Add(new KeyFrame<Vector2>(f,
                        new Vector2(speed * 0.05f * clockWise, speed * 0.05f * clockWise * -2)));
                }
                this.animationService.StartAnimation(anim, this.Building.Properties.Get(SpriteComponent.ShearPropertyMeta));
            }

            // only buildings gets a pfx, not stuff like water or straw houses
            if (this.Model.BuildingProperty != BuildingProperties.None)
            {
                GameObjectHelper.AttachTempPfx(this, new Spatial2D(new Vector2(0, -0.1f)),
                    "buildingdamage", 0.8f);
            }

            this.audioManager.PlayEventFireAndForget3D("GNT_Sounds", "BUildings/Shake",
                    new Vector3(this.surfacePositionComponent.WorldPosition, 0), Vector3.Zero);
        }

        /// <summary>
        /// Replaces the Building child with a fresh object holding the sprite for the block's
        /// building type and civilization type. It then applies mirroring, adds a shadow and starts
        /// the pop-in animation. Runs at load and again on each rank change.
        /// </summary>
        private void MakeBuilding()
        {
            var bv = BuildingVisuals.GetVisual(this.Model.BuildingProperty, BuildingVisuals.All);

            // The previous Building, including the empty object made at construction, is destroyed
            // first, so rebuilding never stacks sprites.
            this.Building.Destroy();
            this.Building = new GameObject();
            this.Building.Components.AddComponent(new Spatial2D());
            this.Building.Components.AddComponent(new TextureAtlasSpriteComponent(
                    "Textures/Buildings/Buildings", bv.Sprite.Get(this.Model.Civilization.CivilizationType), 2500));
            this.buildingVisual = bv;
            this.Properties.SetValue(Spatial2D.ScalePropertyMeta, GameScale.CityBuildings);
            // Negating X mirrors the building horizontally while keeping the city scale.
            Vector2 newScale = GameScale.CityBuildings;
            newScale.X *= -1;

            // New blocks decide flipping here and store the result in Model.Flipped; deserialized
            // blocks reuse that stored flag, so a loaded block keeps its saved orientation. A
            // left-aligned block whose visual may not flip is mirrored, and a flippable visual is
            // mirrored on a coin toss.
            if (!this.Model.Deserialized)
            {
                if ((this.Model.Alignment == LeftRight.Left && !bv.MayFlip) ||
                    (bv.MayFlip && RandomHelper.NextBool()))
                {
                    this.Properties.SetValue(Spatial2D.ScalePropertyMeta, newScale);
                    this.Model.Flipped = true;
                }
            }
            else
            {
                if (this.Model.Flipped)
                {
                    this.Properties.SetValue(Spatial2D.ScalePropertyMeta, newScale);
                }
            }

            // Animates the Building child's scale from zero to one with an elastic ease. The
            // mirroring is set on this parent's scale, so the animation and the flip do not
            // overwrite each other.
            if (this.animationService != null)
            {
                Vector2FromToAnimation anim = new(Vector2.Zero, Vector2.One, 1f,
                    new ElasticEase(2, 3f, EasingMode.EaseOut));

                this.animationService.StartAnimation(anim, this.Building.Properties.Get(Spatial2D.ScalePropertyMeta));
            }

            this.FindAndAddShadow();

            this.Children.Add(this.Building);

            // Applies the saved decay state right after building a loaded block. The handler does
            // not read its arguments, so null is passed.
            if (this.Model.Deserialized)
            {
                this.OnStateOfDecayChanged(null, null);
            }
        }

        /// <summary>
        /// Adds a shadow chosen by the building type's occlusion height. Low and High each get
        /// their own shadow, Medium gets none, and any other height gets the square house shadow.
        /// The None building type gets no shadow at all.
        /// </summary>
        private void FindAndAddShadow()
        {
            if (this.Model.BuildingProperty == BuildingProperties.None)
            {
                return;
            }

            switch (this.Model.BuildingProperty.Height)
            {
                case OcclusionHeight.Low:
                    this.Building.Components.AddComponent(new ShadowComponent("GeneralPurpose/s_5"));
                    break;

                case OcclusionHeight.High:
                    this.Building.Components.AddComponent(new ShadowComponent("GeneralPurpose/s_6"));
                    break;

                case OcclusionHeight.Medium:
                    break;

                default:
                    this.Building.Components.AddComponent(new ShadowComponent("GeneralPurpose/squarehouse"));
                    break;
            }
        }

        private void MakeEmpty()
        {
            this.Building.Destroy();

            this.Building = new GameObject();
            this.Children.Add(this.Building);
        }

        private void OnRankChanged(object sender, PropertyChangedEventArgs<BlockProperties> e)
        {
            this.MakeBuilding();
        }

        /// <summary>
        /// Chooses sprite and effects from StateOfDecay. Above 0.6 it shows the rubble sprite with
        /// a smoke effect and the destroyed sound. Above 0.4 it adds a fire effect and fire sound
        /// and uses the _decay sprite if the atlas has one. Above 0.1 it uses the _decay sprite
        /// with no effect. Otherwise it shows the plain sprite. For example, 0.5 starts fire and
        /// shows the decayed sprite when a matching atlas entry exists. Blocks of a ruined
        /// civilization are left untouched.
        /// </summary>
        private void OnStateOfDecayChanged(object sender, PropertyChangedEventArgs<BlockProperties> e)
        {
            if (this.Model.Civilization.Ruined)
            {
                return;
            }

            var bv = BuildingVisuals.GetVisual(this.Model.BuildingProperty, BuildingVisuals.All);
            // The current Building's scale is kept, so a replacement sprite keeps the size the
            // pop-in animation reached.
            Vector2 scale = this.Building.GetValue(Spatial2D.ScalePropertyMeta);
            string spritename;

            if (this.Model.StateOfDecay > 0.1)
            {
                if (this.Model.StateOfDecay > 0.6f)
                {
                    spritename = "rubble";

                    this.GracefullyRemoveParticle();
                    this.particle = GameObjectHelper.AttachPfx(this,
                        new Spatial2D(new Vector2(0, -0.1f)), "rubblemoke", 3);

                    // Clearing IsBurning stops the fire sound, and setting IsRubble plays the
                    // destroyed sound once.
                    this.IsBurning = false;
                    this.IsRubble = true;
                }

                // burning
                else if (this.Model.StateOfDecay > 0.4)
                {
                    this.GracefullyRemoveParticle();

                    this.particle = GameObjectHelper.AttachPfx(this, new Spatial2D(new Vector2(0, -0.1f)),
                        "fire", 2);

                    this.IsBurning = true;
                    this.IsRubble = false;

                    spritename = bv.Sprite.Get(this.Model.Civilization.CivilizationType);

                    if (this.Building.Components.HasComponent<TextureAtlasSpriteComponent>())
                    {
                        var sprite = this.Building.Components.FindComponent<TextureAtlasSpriteComponent>();

                        // The _decay suffix is used only when the atlas contains that sprite;
                        // otherwise the plain sprite stays.
                        if (sprite.Atlas.Sprites.Contains(spritename + "_decay"))
                        {
                            spritename += "_decay";
                        }
                    }
                }
                else
                {
                    this.GracefullyRemoveParticle();
                    this.particle = null;

                    spritename = bv.Sprite.Get(this.Model.Civilization.CivilizationType);
                    if (this.Building.Components.HasComponent<TextureAtlasSpriteComponent>())
                    {
                        var sprite = this.Building.Components.FindComponent<TextureAtlasSpriteComponent>();

                        if (sprite.Atlas.Sprites.Contains(spritename + "_decay"))
                        {
                            spritename += "_decay";
                        }
                    }

                    this.IsBurning = false;
                    this.IsRubble = false;
                }
            }
            else
            {
                spritename = bv.Sprite.Get(this.Model.Civilization.CivilizationType);

                this.GracefullyRemoveParticle();
                this.particle = null;

                this.IsBurning = false;
                this.IsRubble = false;
            }

            // The Building is rebuilt only when the chosen sprite name differs, so repeated
            // updates within one decay band keep the same object. A rebuilt Building gets no
            // pop-in animation.
            if (this.Building.Components.FindComponent<TextureAtlasSpriteComponent>().SpriteName != spritename)
            {
                this.Building.Destroy();

                this.Building = new GameObject();
                this.Building.Components.AddComponent(new Spatial2D());
                this.Building.Components.AddComponent(new TextureAtlasSpriteComponent(
                    "Textures/Buildings/Buildings", spritename, 2500));
                this.buildingVisual = bv;
                this.Building.Properties.SetValue(Spatial2D.ScalePropertyMeta, scale);

                this.FindAndAddShadow();
                this.Children.Add(this.Building);
            }
        }

        /// <summary>
        /// Stops new emission and lets the particle system destroy itself one second after it runs
        /// empty, so live particles fade out instead of vanishing. Does nothing when there is no
        /// particle. It does not clear the field, so callers assign a new particle or null
        /// afterwards.
        /// </summary>
        public void GracefullyRemoveParticle()
        {
            if (this.particle == null)
            {
                return;
            }

            var p = this.particle.Components.FindComponent<ParticleSystemComponent>();
            p.DestroyOnEmptyAfter = TimeSpan.FromSeconds(1);
            p.DestroyOnEmpty = true;
            p.IsEnabled = false;
        }
    }
}
