/*
 * Builds and maintains the visual for one civilization. Its children cover the reach, walls, guys,
 * junk, challenges, thoughts, real estate and city square, and collection change events keep them
 * in step with the model. The city hum, greed and panic sounds are created in OnLoad, driven by
 * model property changes and stopped in OnUnload. As the spear thrower view, it turns the model's
 * SpearThrown events into projectiles for the shared projectile manager. FadeAway ends the
 * civilization by silencing the panic sound, letting guys die slowly and fading every sprite and
 * shadow, then destroying itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Giants;
using Reus.Settings.Model;
using Reus.View.Components;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Civilizations
{
    internal class CivilizationRepresentation : GameObject, IRepresentation<Civilization>, ISpearThrowerRep, IRepresentation<ISpearThrower>
    {
        /// <summary>
        /// Propsperity is divided by this to get the CitySize sound parameter, clamped to 0..1; for
        /// example, 175 gives 0.5, and 350 or more gives 1.
        /// </summary>
        const float LargeCityProsperity = 350;
        readonly GameEnvironment environment;
        /// <summary>
        /// The guys, junks and challenges lists pair model items with their child representations,
        /// so removals can find the right child to destroy.
        /// </summary>
        readonly List<GuyRep> guys;
        readonly List<JunkRepresentation> junks;
        readonly List<ChallengeRepresentation> challenges;
        readonly GameObject highlight;
        readonly ReachRepresentation reachLTop;
        readonly ReachRepresentation reachRTop;
        readonly ReachRepresentation reachLBottom;
        readonly ReachRepresentation reachRBottom;
        readonly ProjectileRepresentationManager projectiles;

        AudioManager audioManager;

        CitySquareRepresentation citySquareRepresentation;
        SoundEventInstance cityHum;
        SoundEventInstance panicSound;
        SoundEventInstance greedSound;

        RealEstateRepresentation rer;

        public CivilizationRepresentation(Civilization model,GameEnvironment environment)
        {
            Model = model;
            this.environment = environment;

            projectiles = environment.Services.GetService<ProjectileRepresentationManager>();
            // Each thrown spear becomes a projectile that flies from this civilization toward the
            // model's attacked target over the event's duration.
            Model.Spears.SpearThrown += (s, e) => projectiles.AddProjectile(GenerateProjectile(e.Duration, e.Giant), this);
            guys = new List<GuyRep>();
            junks = new List<JunkRepresentation>();
            challenges = new List<ChallengeRepresentation>();
            // There is one reach representation for each of the four combinations of the two
            // boolean flags.
            reachLTop = new ReachRepresentation(model, true, true);
            reachRTop = new ReachRepresentation(model, false, true);
            reachLBottom = new ReachRepresentation(model, true, false);
            reachRBottom = new ReachRepresentation(model, false, false);
            // A change to the center patch's type rebuilds the city square; see
            // OnCityPatchTypeChanged.
            model.Center.PropertyChanged[PatchProperties.Type] += OnCityPatchTypeChanged;


            this.Children.Add(reachLTop);
            this.Children.Add(reachRTop);
            this.Children.Add(reachLBottom);
            this.Children.Add(reachRBottom);
            // The walls sit 0.1 beyond the civilization radius on each side of the center index;
            // for example, center 20 and radius 5 give walls at 25.1 and 14.9.
            this.Children.Add(new WallRepresentation(model.Planet, model.Center.Index + (0.1f + Civilization.Radius), true, this.Model.CivilizationType));
            this.Children.Add(new WallRepresentation(model.Planet, model.Center.Index - (0.1f + Civilization.Radius), false, this.Model.CivilizationType));

            // Items already in the model's collections get representations first, and later
            // changes arrive through the CollectionChanged handlers subscribed below.
            Model.Guys.Foreach(AddGuy);
            Model.Junk.Foreach(AddJunk);
            Model.Challenges.Foreach(AddChallenge);

            model.Guys.CollectionChanged += OnGuyCollectionChanged;
            model.Challenges.CollectionChanged += OnChallengeCollectionChanged;
            model.Junk.CollectionChanged += OnJunkCollectionChanged;

            this.highlight = new GameObject();
            Children.Add(highlight);

            Children.Add(new ThoughtRepresentation(model));
            Rer = new RealEstateRepresentation(Model.MyRealEstate);
            Children.Add(Rer);
            // Every sound takes its position from the city square's SoundPosition, so the square
            // must exist before OnLoad runs.
            citySquareRepresentation = new CitySquareRepresentation(this, Model.CitySquareObstacle);
            Children.Add(citySquareRepresentation);

            // Runs before OnLoad, where audioManager is first assigned, so it does not reach
            // CreateEvent here; OnLoad starts the sound when guys are already panicking.
            UpdatePanicSound();
        }

        protected RealEstateRepresentation Rer
        {
            get { return rer; }
            set { rer = value; }
        }

        private void OnNumberOfPanicingGuysChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
        {
            UpdatePanicSound();
        }
        
        /// <summary>
        /// The panic event is created when audio is available and at least one guy panics, and it
        /// is stopped and dropped when the count returns to zero. In every other case only
        /// GroupSize is updated. When forceKill is set, any remaining event is stopped even while
        /// guys still panic.
        /// </summary>
        private void UpdatePanicSound(bool forceKill = false)
        {
            //seperated so that it may be adjusted to set the different sounds to react in their own way as desired
            if (panicSound == null && audioManager != null && Model.NumberOfPanicingGuys > 0)
            {
                // The null check on panicSound keeps a second panic event from being created while
                // one is already held.
                panicSound = audioManager.CreateEvent("GNT_Sounds", "Voices/Panic_Group");
                panicSound.Position = citySquareRepresentation.SoundPosition;
                // Both Stopped and Stolen clear the field, so the next update can create a fresh
                // event.
                panicSound.Stopped += OnStopPanicSound;
                panicSound.Stolen += OnStopPanicSound; 
                panicSound.Play();
            }
            else if (panicSound != null && Model.NumberOfPanicingGuys == 0)
            {
                if (panicSound != null && panicSound.IsPlaying)
                {
                    panicSound.Stop();
                }
                panicSound = null;
            }
            
            if (forceKill && panicSound != null)
            {
                panicSound.Stop();
            }
            else if(panicSound != null && panicSound.IsPlaying)
            {
                // GroupSize grows with the number of panicking guys over 15; for example, 6 guys
                // give 0.4, and 15 or more give 1.
                panicSound.Parameters["GroupSize"] = MathHelper.Clamp(Model.NumberOfPanicingGuys / 15f, 0f, 1f);
          
            }
        }

        private void OnStopPanicSound(object sender, EventArgs e)
        {
            panicSound = null;
        }

        /// <summary>
        /// Linearly adjusts the city hum based on the civilization's propsperity
        /// </summary>
        private void OnProsperityChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
        {
            // This handler is attached only in OnLoad, after cityHum has been created.
            cityHum.Parameters["CitySize"] = MathHelper.Clamp(Model.Propsperity / LargeCityProsperity, 0, 1);
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            // The audio manager is first assigned here, so none of the sound code can create
            // events before the object is loaded.
            audioManager = Environment.Services.GetService<AudioManager>();

            cityHum = this.audioManager.CreateEvent("GNT_Sounds", "City/CityHum");
            cityHum.Position = citySquareRepresentation.SoundPosition;
            cityHum.Parameters["CitySize"] = MathHelper.Clamp(Model.Propsperity / LargeCityProsperity, 0, 1);
            cityHum.Play();

            greedSound = this.audioManager.CreateEvent("GNT_Sounds", "Voices/Greed");
            greedSound.Position = citySquareRepresentation.SoundPosition;
            // Irresponsibility is scaled by 100 and clamped; for example, 40 gives a Greed value
            // of 0.4.
            greedSound.Parameters["Greed"] = MathHelper.Clamp(Model.Irresponsibility / 100f, 0, 1);
            greedSound.Play();

            // Wealth, Population and Technology share one handler, which recomputes CitySize from
            // Propsperity whenever any of them changes.
            Model.PropertyChanged[CivilizationProperties.Wealth] += OnProsperityChanged;
            Model.PropertyChanged[CivilizationProperties.Population] += OnProsperityChanged;
            Model.PropertyChanged[CivilizationProperties.Technology] += OnProsperityChanged;

            Model.PropertyChanged[CivilizationProperties.NumberOfPanicingGuys] += OnNumberOfPanicingGuysChanged;
            // This starts the panic sound for guys who were already panicking when the object
            // loaded.
            UpdatePanicSound();

            Model.PropertyChanged[CivilizationProperties.Irrisponsibility] += OnIrresponsibilityChanged;


        }


        protected override void OnUnload()
        {
            // Each subscription made in OnLoad is removed here, and the sounds are stopped, with
            // the panic event forced off.
            base.OnUnload();

            this.cityHum.Stop();
            this.greedSound.Stop();
            Model.PropertyChanged[CivilizationProperties.Wealth] -= OnProsperityChanged;
            Model.PropertyChanged[CivilizationProperties.Population] -= OnProsperityChanged;
            Model.PropertyChanged[CivilizationProperties.Technology] -= OnProsperityChanged;
            Model.PropertyChanged[CivilizationProperties.NumberOfPanicingGuys] -= OnNumberOfPanicingGuysChanged;
            Model.PropertyChanged[CivilizationProperties.Irrisponsibility] -= OnIrresponsibilityChanged;
            UpdatePanicSound(true);
        }



        public Civilization Model { get; private set; }

        void OnIrresponsibilityChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> propertyChangedEventArgs)
        {
            greedSound.Parameters["Greed"] = MathHelper.Clamp(Model.Irresponsibility / 100f, 0, 1);
        }

        private void OnCityPatchTypeChanged(object sender, PropertyChangedEventArgs<PatchProperties> propertyChangedEventArgs)
        {
            // Check to see if we have been ruined (happens when we're fading away)
            if (Model.Ruined)
            {
                return;
            }

            // The old square is destroyed before the new one is added, so only one city square
            // child exists at a time.
            citySquareRepresentation.Destroy();
            citySquareRepresentation = new CitySquareRepresentation(this, Model.CitySquareObstacle);
            Children.Add(citySquareRepresentation);
        }

        private void OnJunkCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are removed before new ones are added, so a replace swaps the
            // representations. OfType skips entries of any other type.
            e.OldItems?.OfType<Junk>().Foreach(RemoveJunk);
            e.NewItems?.OfType<Junk>().Foreach(AddJunk);
        }

        private void OnGuyCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            e.OldItems?.OfType<Guy>().Foreach(RemoveGuy);
            e.NewItems?.OfType<Guy>().Foreach(AddGuy);
        }

        private void OnChallengeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            e.OldItems?.OfType<CivChallenge>().Foreach(RemoveChallenge);
            e.NewItems?.OfType<CivChallenge>().Foreach(AddChallenge);
        }

        private void AddJunk(Junk junk)
        {
            var rep = new JunkRepresentation(junk);
            junks.Add(rep);
            Children.Add(rep);
        }

        private void RemoveJunk(Junk junk)
        {
            var rep = junks.FirstOrDefault(g => g.Model == junk);
            // Removing junk that has no representation throws rather than being ignored.
            if (rep == null)
            {
                throw new ArgumentException("Trying to remove junk that was never added to the view");
            }
            junks.Remove(rep);
            rep.Destroy();
        }

        private void RemoveGuy(Guy guy)
        {
            var rep = guys.FirstOrDefault(g => g.Model == guy);
            if (rep == null)
            {
                throw new ArgumentException("Trying to remove a guy that was never added to the view");
            }
            guys.Remove(rep);
            ((GameObject)rep).Destroy();
        }

        private void AddGuy(Guy guy)
        {
            GuyRep rep;
            // A MilitaryGuy gets its specialised representation, but it is stored as a GuyRep, so
            // RemoveGuy handles both kinds alike.
            if (guy is MilitaryGuy)
            {
                rep = new MilitaryGuyRep((MilitaryGuy)guy, environment);
            }
            else
            {
                rep = new GuyRep(guy, environment);
            }
            guys.Add(rep);
            Children.Add(rep);
        }

        private void AddChallenge(CivChallenge challenge)
        {
            var rep = new ChallengeRepresentation(challenge);
            challenges.Add(rep);
            Children.Add(rep);
        }

        private void RemoveChallenge(CivChallenge challenge)
        {
            var rep = challenges.FirstOrDefault(g => g.Model == challenge);
            if (rep == null)
            {
                throw new ArgumentException("Trying to remove a challenge that was never added to the view");
            }
            challenges.Remove(rep);
            rep.Destroy();
        }

        ProjectileRepresentationManager ISpearThrowerRep.Projectiles => projectiles;

        public Projectile GenerateProjectile(float duration, Giant giant)
        {
            // When a real estate block is picked, the spear starts at its obstacle position
            // shifted by -0.1 on Y. When no block is picked, it starts from a random position in
            // the center.
            var block = RandomHelper.RandomElement(this.Model.MyRealEstate);
            var from = block != null ? block.ObstaclePosition - new Vector2(0, 0.1f) : this.Model.RandomPositionInCenter();
            return new Projectile(Model.Planet, from, Model.Spears.AttackedTarget, environment, TimeSpan.FromSeconds(duration), giant, Projectile.ProjectileType.Spear);
        }

        ISpearThrower IRepresentation<ISpearThrower>.Model => Model;

        public void FadeAway()
        {
            // The fade lasts 10 seconds, or 0.05 when the center patch is already Wasteland.
            float time = 10;
            UpdatePanicSound(true);
            if (Model.Center.Type == PatchType.Wasteland)
            {
                time = 0.05f;
            }

            // Every real estate block drops its particle and stops burning before the fade begins.
            Rer.Children.Cast<BlockRepresentation>().Foreach(b =>
              {
                  b.GracefullyRemoveParticle();
                  b.IsBurning = false;
              });

            // The guys die over the same duration as the visual fade.
            Model.Guys.Foreach(g => g.StartDyingSlowly(time));
            
            var colorAnimation = new ColorTargetAnimation(Color.Transparent, time);
            var opacityAnimation = new SingleTargetAnimation(0, time);
            // The same two animation objects are passed down to every descendant.
            FadeChildren(this, colorAnimation, opacityAnimation, true);
        }

        /// <summary>
        /// Walks the tree recursively. The root always gets the tint fade, while other objects get
        /// it only if they have a SpriteComponent, and any object with a ShadowComponent also has
        /// its opacity faded. Only the root's tint animation destroys this representation when it
        /// finishes.
        /// </summary>
        public void FadeChildren(GameObject parent, IAnimation<Color> fadeAnimation, IAnimation<float> shadowAnimation, bool root)
        {
            var animationService = Environment.Services.GetService<IAnimationService>();
            if (root || parent.Components.HasComponent<SpriteComponent>())
            {
                AnimationController controller = animationService.StartAnimation(fadeAnimation, parent.Properties.Get(SpriteComponent.TintColorPropertyMeta), new SnapshotAndReplace());
                if (root)
                {
                    controller.AnimationFinished += (s, e) => Destroy();
                }
            }
            ShadowComponent shadow;
            if ((shadow = parent.Components.FindComponent<ShadowComponent>()) != null)
            {
                animationService.StartAnimation(shadowAnimation, new DelegateAnimationProperty<float>(() => shadow.Opacity, f => shadow.Opacity = f), new SnapshotAndReplace());
            }

            foreach (var child in parent.Children)
            {
                FadeChildren(child, fadeAnimation, shadowAnimation, false);
            }
        }
    }
}
