/*
 * Draws a soldier unit with a boat that shows over ocean patches, plays marching or battle-cry
 * audio that follows the unit, and turns spear-throw events into projectiles. The constructor
 * builds the boat as a child of the soldier sprite and subscribes to spear throws and death.
 * OnLoad gets the AudioManager, starts one sound based on the attack state, hooks batallion-size
 * and attack changes, and starts the looping boat animation; OnUnload stops the animation, unhooks
 * both handlers and stops any sound. Each sound field goes back to null through its Stopped/Stolen
 * handler, which is what lets a new sound of that kind be created later.
 */
using System;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Giants;
using Reus.View.Components;
using QuaviBex.Animation;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using Reus.Settings.Model;
using Reus.View.Common;

namespace Reus.View.Civilizations
{
	internal class MilitaryGuyRep : GuyRep, ISpearThrowerRep
	{
		/// <summary>
		/// Group count that maps to the top of the ArmySize sound parameter: 40 soldiers give 40/80
		/// = 0.5, and 100 soldiers clamp to 0.99.
		/// </summary>
		private const float LargeArmySize = 80f;

		private readonly ProjectileRepresentationManager projectiles;
		
		private readonly QuaviBex.Game.GameObject boatObject;
		private readonly TextureAtlasSpriteComponent boatSprite;

		private AudioManager audioManager;
		private SoundEventInstance marchingSound;
		private SoundEventInstance battleCrieSound;

		public new MilitaryGuy Model
		{
			get => (MilitaryGuy)base.Model;
			set => base.Model = value;
		}

		public MilitaryGuyRep(MilitaryGuy model, QuaviBex.Game.GameEnvironment environment) : base(model, environment)
		{
			this.projectiles = environment.Services.GetService<ProjectileRepresentationManager>();
			
			// Each throw builds a projectile from the event's duration and giant, then hands it to
			// the shared manager with this rep as its owner.
			this.Model.Spears.SpearThrown += (s, e) => this.projectiles.AddProjectile(this.GenerateProjectile(e.Duration, e.Giant), this);

			// Create boat animation
			this.boatObject = new QuaviBex.Game.GameObject();
			this.boatObject.Components.AddComponent(this.boatSprite = new TextureAtlasSpriteComponent("Textures/Villagers/Villagers", 2500));
			// Puts the boat at BoatOffset (-12) on the vertical axis, relative to the soldier
			// sprite.
			this.boatObject.Components.AddComponent(new Spatial2D(new Vector2(0f, this.BoatOffset)));

			// The negative X scale mirrors the boat horizontally at 80% size; Tick then sets
			// FlipHorizontally from the direction of movement.
			this.boatObject.SetValue(QuaviBex.Game2D.Spatial2D.ScalePropertyMeta, new Vector2(-0.8f, 0.8f));
			// Only the starting visibility; Tick checks the patch type again every frame.
			this.boatObject.SetValue(SpriteComponent.VisiblePropertyMeta, this.Model.Patch.Type == PatchType.Ocean);
			this.spriteObject.Children.Add(this.boatObject);


			((Guy)this.Model).PropertyChanged[GuyProperties.Dead] += this.OnDied;
		}

		protected override void OnDied(object sender, PropertyChangedEventArgs<GuyProperties> e)
		{
			base.OnDied(sender, e);

			// The null checks cover a unit that has no live sound at the moment it dies.
			if (this.marchingSound != null && this.marchingSound.IsPlaying)
				this.marchingSound.Stop();

			if (this.battleCrieSound != null && this.battleCrieSound.IsPlaying)
				this.battleCrieSound.Stop();
		}

		private void OnArmySizeChanged(object sender, PropertyChangedEventArgs<MilitaryGuyProperties> e)
		{
			if (this.marchingSound != null)
				this.marchingSound.Parameters["ArmySize"] = MathHelper.Clamp(this.Model.Group.Count / LargeArmySize, 0.01f, 0.99f);

			if (this.battleCrieSound != null)
				this.battleCrieSound.Parameters["ArmySize"] = MathHelper.Clamp(this.Model.Group.Count / LargeArmySize, 0.01f, 0.99f);
		}

		private float BoatOffset => -12f;

		protected override void OnLoad()
		{
			base.OnLoad();
			
			// Must be set before either Create method runs, because both call CreateEvent on it.
			// If the unit is not attacking it marches; if it is attacking under a WarTask it
			// cries; if it is attacking under any other task, no sound starts until IsAttacking
			// changes.
			this.audioManager = this.Environment.Services.GetService<AudioManager>();
			
			// Attach Movement Sound
			if (!this.Model.IsAttacking)
				this.CreateMarchingSound();
			else if (this.Model.Task is WarTask)
				this.CreateBattlecrieSound();

			// Hook up all events
			this.Model.PropertyChanged[MilitaryGuyProperties.BatallionSize] += this.OnArmySizeChanged;
			// Both subscriptions are removed in OnUnload.
			this.Model.PropertyChanged[MilitaryGuyProperties.IsAttacking] += this.OnIsAttackingChanged;


			//Start boat animation;
			TextureAtlasAnimation soldierboatAnimation = this.boatSprite.Atlas.Animations["soldier_boat"];
			AnimationClip<TextureAtlasSprite> clip = new AnimationClip<TextureAtlasSprite>(soldierboatAnimation, LoopBehavior.Loop);
			// Drives the boat's sprite property; OnUnload stops the animation on this same
			// property.
			this.AnimationService.StartAnimation(clip, this.boatObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));
		}

		private void OnIsAttackingChanged(object sender, PropertyChangedEventArgs<MilitaryGuyProperties> e)
		{
			// The null check stops a second battle cry from starting while one is live. An attack
			// under a non-war task matches neither branch and leaves any marching sound playing.
			if (this.Model.IsAttacking && this.battleCrieSound == null && this.Model.Task is WarTask)
			{
				if (this.marchingSound != null)
					this.marchingSound.Stop();

				this.CreateBattlecrieSound();
			}

			// A marching sound is created only while marchingSound is null, which is the case
			// before any has been made or after OnSoundStopped has cleared it.
			if (!this.Model.IsAttacking && this.marchingSound == null)
			{
				if (this.battleCrieSound != null)
					this.battleCrieSound.Stop();

				this.CreateMarchingSound();
			}
		}

		private void CreateMarchingSound()
		{		
			// A GiantAttackTask selects the angry-mob footsteps; every other task gets ordinary
			// marching.
			if (this.Model.Task is GiantAttackTask)
				this.marchingSound = this.audioManager.CreateEvent("GNT_Sounds", "Footsteps/AngryMob");
			else
				this.marchingSound = this.audioManager.CreateEvent("GNT_Sounds", "Footsteps/Marching");

			// Starts at the unit's current world position; UpdatePosition then moves the emitter
			// each frame.
			this.marchingSound.Position = new Vector3(this.positionComponent.WorldPosition, 0);
			this.marchingSound.Parameters["ArmySize"] = MathHelper.Clamp(this.Model.Group.Count / LargeArmySize, 0.01f, 0.99f);
			this.marchingSound.Play();
			// Stopped and Stolen both clear the field, so a sound ended by the audio system can be
			// created again.
			this.marchingSound.Stopped += this.OnSoundStopped;
			this.marchingSound.Stolen += this.OnSoundStopped;
		}

		private void CreateBattlecrieSound()
		{
			this.battleCrieSound = this.audioManager.CreateEvent("GNT_Sounds", "Voices/Battlecries");
			this.battleCrieSound.Position = new Vector3(this.positionComponent.WorldPosition, 0);
			this.battleCrieSound.Parameters["ArmySize"] = MathHelper.Clamp(this.Model.Group.Count / LargeArmySize, 0.01f, 1.00f);
			this.battleCrieSound.Play();
			this.battleCrieSound.Stopped += this.OnBattleCrieSoundStopped;
			this.battleCrieSound.Stolen += this.OnBattleCrieSoundStopped;
		}

		private void OnSoundStopped(object sender, EventArgs e)
		{
			this.marchingSound = null;
		}

		private void OnBattleCrieSoundStopped(object sender, EventArgs e)
		{
			this.battleCrieSound = null;
		}

		protected override void OnUnload()
		{
			// Stop boat animaiton
			this.AnimationService.StopAnimation(this.boatObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));
			this.Model.PropertyChanged[MilitaryGuyProperties.BatallionSize] -= this.OnArmySizeChanged;
			this.Model.PropertyChanged[MilitaryGuyProperties.IsAttacking] -= this.OnIsAttackingChanged;

			if (this.marchingSound != null)
				this.marchingSound.Stop();

			if (this.battleCrieSound != null)
				this.battleCrieSound.Stop();

			base.OnUnload();
		}

		public override void Tick(GameTime gameTime)
		{
			base.Tick(gameTime);

			// Visibility follows the current patch each tick. When horizontal speed is zero the
			// flip is left alone, so the boat keeps its last facing.
			this.boatSprite.Visible = this.Model.Patch.Type == PatchType.Ocean;

			// Set boat-sprite direction
			if (this.Model.Speed.X != 0)
				this.boatSprite.FlipHorizontally = Math.Sign(this.Model.Speed.X) > 0;
		}
		protected override void UpdatePosition(GameTime gameTime)
		{
			base.UpdatePosition(gameTime);

			// Keeps each live emitter at the unit's position so the sound pans with it.
			if (this.marchingSound != null)
				this.marchingSound.Position = new Vector3(this.positionComponent.WorldPosition, 0);

			if (this.battleCrieSound != null)
				this.battleCrieSound.Position = new Vector3(this.positionComponent.WorldPosition, 0);
		}

		#region ISpearThrowerRep Members

		ProjectileRepresentationManager ISpearThrowerRep.Projectiles
		{
			get { return this.projectiles; }
		}

		ISpearThrower IRepresentation<ISpearThrower>.Model
		{
			get { return this.Model; }
		}

		public Projectile GenerateProjectile(float duration, Giant giant)
		{
			// The projectile starts at the thrower's position and flies toward
			// Spears.AttackedTarget.
			Vector2 initialPosition = this.Model.Group.Thrower.Position;

			// When a giant is given the type is Giant. Otherwise it is Spear if the thrower holds
			// Item.Spear, and Stone if not.
			return new Projectile(this.Model.Civilization.Planet, initialPosition, this.Model.Spears.AttackedTarget,
				this.environment, TimeSpan.FromSeconds(duration), giant, (giant == null) ? (this.Model.Group.Thrower.Item == Item.Spear ? Projectile.ProjectileType.Spear : Projectile.ProjectileType.Stone) : Projectile.ProjectileType.Giant);
		}
		#endregion
	}
}
