/*
 * Draws one civilization challenge on the planet surface and switches it between a scaffolding
 * look and a finished, animated look as the model's State changes. The constructor places the
 * object on its patch and builds two child objects, one for the building sprite and one for the
 * scaffolding. OnLoad loads this challenge's visual settings, sets the scale and starts the
 * completed animation, so it must run before UpdateSprite can work. On completion the object also
 * starts a looping sound, spawns props and particle effects, and plays a celebration voice. Those
 * props and effects are destroyed again when the state goes back to building or the object
 * unloads.
 */
using System;
using System.Collections.Generic;
using Reus.View.Ambassadors;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using Reus.Settings.Model;
using Reus.View.Nature;
using QuaviBex.Animation;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Civilizations
{
	internal class ChallengeRepresentation : GameObject, IRepresentation<CivChallenge>
	{
		private readonly CivChallenge model;
		private readonly TextureAtlasSpriteComponent textureAtlasComponent;
		private readonly SurfacePositionComponent positionComponent;
		private readonly PositionalSoundComponent soundComponent;
		private readonly TransformComponent transformComponent;
		private readonly GameObject buildingObject;
		private List<GameObject> props = new List<GameObject>();
		private List<GameObject> effects = new List<GameObject>();
		private Dictionary<string, List<SoundEventInstance>> soundEvents = new Dictionary<string, List<SoundEventInstance>>();

		private ChallengeRepresentationSettings visualSettings;

		private AudioManager audioManager;

		private AnimationController animationController;

		private TextureAtlasSpriteComponent scaffoldingSpriteComponent;

		public ChallengeRepresentation(CivChallenge model)
		{
			this.model                = model;

			// The horizontal position centres the object on its patch as a fraction of the planet,
			// e.g. patch 3 of 40 gives (3 + 0.5) / 40 = 0.0875.
			this.Components.AddComponent(positionComponent = new SurfacePositionComponent((model.Patch.Index + 0.5f) / model.Civilization.Planet.PlanetPatchCount, 0.5f, true, 1f));
			this.Components.AddComponent(new ElevationOrientedComponent(model.Patch));

			this.Components.AddComponent(soundComponent = new PositionalSoundComponent());

			model.PropertyChanged[CivChallengeProperties.State] += this.OnStateChanged;

			Components.AddComponent(new CompositRenderableComponent(LayerConstants.ProductionBuilding));

			// The building child carries the sprite that the completed animation drives; its
			// transform also gives the world position for the celebration sound.
			this.buildingObject = new GameObject(model.Name + ".Building");
			this.buildingObject.Components.AddComponent(this.transformComponent = new Spatial2D());
			this.buildingObject.Components.AddComponent(this.textureAtlasComponent = new TextureAtlasSpriteComponent("Textures/Buildings/Projects","Projects/SCAFFOLDING/scaffolding_structure", LayerConstants.ProductionBuilding));
			this.Children.Add(this.buildingObject);

			// The scaffolding child sits 40 units above the building and is only shown while the
			// challenge is still being built.
			var scaffoldingObject = new GameObject(this.model.Name + ".Scaffolding");

			scaffoldingObject.Components.AddComponent(
				new Spatial2D(new Vector2(0,-40)));
			scaffoldingObject.Components.AddComponent(
				this.scaffoldingSpriteComponent = new TextureAtlasSpriteComponent("Textures/Buildings/Projects", "Projects/SCAFFOLDING/scaffolding_structure", LayerConstants.ProductionBuilding));
			
			this.Children.Add(scaffoldingObject);
		}

		protected override void OnLoad()
		{			
			base.OnLoad();

			var contentManager = this.Environment.Services.GetService<ContentManager>();
			var settingsDatabase = contentManager.Load<ChallengeRepresentationSettingsDatabase>("Settings/View/ChallengesI18n");

			// The settings entry is picked by the model's Visual description, and every later step
			// reads its scale, animation name, sound, props and effects.
			this.visualSettings = settingsDatabase[this.model.Description.Visual];

			this.audioManager = this.Environment.Services.GetService<AudioManager>();

			// The base scale is 1/9. A settings Scale of 0 counts as unset, so a Scale of 2 gives
			// 2/9 and 0 leaves 1/9.
			var scale = new Vector2(1.0f / 9.0f);

			if (this.visualSettings.Scale != 0)
				scale *= this.visualSettings.Scale;

			SetValue(Spatial2D.ScalePropertyMeta, scale);

			var animationService = this.Environment.Services.GetService<IAnimationService>();
			AnimationClip<TextureAtlasSprite> animation;

			// If the atlas has no animation under the configured name, the Mill_Complete animation
			// is used instead.
			try
			{
				animation = new AnimationClip<TextureAtlasSprite>(this.textureAtlasComponent.Atlas.Animations[this.visualSettings.CompletedAnimationName], LoopBehavior.Loop);
			}
			catch (KeyNotFoundException)
			{
				animation = new AnimationClip<TextureAtlasSprite>(this.textureAtlasComponent.Atlas.Animations["Mill_Complete"], LoopBehavior.Loop);
			}

			// The clip drives the building child's sprite property. Its speed is changed later
			// rather than restarting it.
			animationController = animationService.StartAnimation(animation, this.buildingObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta), null);
			
			this.UpdateSprite();
		}

		protected override void OnUnload()
		{
			// An empty Sound name means this visual has no looping sound to stop.
			if(visualSettings.Sound != "")
				soundComponent.StopSound(visualSettings.Sound);

			RemoveEffectsAndProps();

			base.OnUnload();
		}

		private void OnStateChanged(object sender, PropertyChangedEventArgs<CivChallengeProperties> e)
		{
			this.UpdateSprite();
			// The celebration plays once per change into Completed, at the building's world
			// position with z = 0.
			if (this.model.State == CivChallengeState.Completed)
			{
				this.audioManager.PlayEventFireAndForget3D("GNT_Sounds", "Voices/Celebrate_group", new Vector3(this.transformComponent.WorldPosition, 0), Vector3.Zero, 1.0f);
			}
		}

		private void UpdateSprite()
		{
			switch(this.Model.State)
			{
			// Building and ChallengeAccepted both freeze the animation and show the scaffolding.
			// Other states leave the current look as it is.
			case CivChallengeState.Building:
			case CivChallengeState.ChallengeAccepted:
				this.animationController.Speed = 0; 
				this.scaffoldingSpriteComponent.Visible = true;
				RemoveEffectsAndProps();
				break;
			case CivChallengeState.Completed:
				this.animationController.Speed = 1;
				this.scaffoldingSpriteComponent.Visible = false;
				// The looping sound is skipped when the settings name none.
				if(visualSettings.Sound != "")
					soundComponent.StartSound(visualSettings.Sound);
				AddProps();
				AddEffects();

				break;
			}
		}

		/// <summary>
		/// Any earlier effects are destroyed before new ones are built, so repeated completions do
		/// not stack. Effect objects are initialized directly rather than added as children, so
		/// this list is what keeps them and what RemoveEffectsAndProps clears.
		/// </summary>
		private void AddEffects()
		{
			if(visualSettings.Effects == null)
				return;

			if(effects == null)
				effects = new List<GameObject>();
			else
			{
				foreach(var effect in effects)
					effect.Destroy();

				effects.Clear();
			}

			var spc = Components.FindComponent<SurfacePositionComponent>();

			foreach(var effObj in visualSettings.Effects)
			{
				var effect = new GameObject();
				effect.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(effObj.Scale));

				// X is in patches and is subtracted, Y is added to the vertical position, and Z
				// becomes vertical displacement. For example, at 0.0875 with X = 1 on 40 patches
				// the effect sits at 0.0625.
				var effPositionComponent = new SurfacePositionComponent(spc.HorizontalPosition - effObj.X / model.Civilization.Planet.PlanetPatchCount, spc.VerticalPosition + effObj.Y, true, 1f);
				effPositionComponent.VerticalDisplacement = effObj.Z;

				effect.Components.AddComponent(effPositionComponent);

				var particles = new ParticleSystemComponent("Particles/Particles/" + effObj.Pfx, LayerConstants.ProductionBuilding, 0f);

				effect.Components.AddComponent(particles);
				effect.Initialize(Environment);

				effects.Add(effect);
			}
		}

		private void AddProps()
		{
			if(visualSettings.Props == null)
				return;

			if(props == null)
				props = new List<GameObject>();
			else
			{
				foreach(var prop in props)
					prop.Destroy();

				props.Clear();
			}

			var spc = Components.FindComponent<SurfacePositionComponent>();

			foreach(var propObj in visualSettings.Props)
			{
				var prop = new GameObject();
				// A prop's scale is this object's scale times its own Scale, and 0 counts as 1.
				// With the base 1/9 and a prop Scale of 0.5 that gives 1/18.
				prop.SetValue(Spatial2D.ScalePropertyMeta, this.GetValue(Spatial2D.ScalePropertyMeta) * (propObj.Scale == 0 ? 1 : propObj.Scale));

				// Props are offset from this challenge's surface position the same way as effects,
				// but without vertical displacement.
				var effPositionComponent = new SurfacePositionComponent(spc.HorizontalPosition - propObj.X / this.Model.Civilization.Planet.PlanetPatchCount, spc.VerticalPosition + propObj.Y, true, 1f);
				
				prop.Components.AddComponent(effPositionComponent);
				
				var sprite = new TextureAtlasSpriteComponent("Textures/Buildings/Projects", propObj.Sprite, LayerConstants.ProductionBuilding);

				prop.Components.AddComponent(sprite);
				prop.Initialize(Environment);

				props.Add(prop);
			}
		}

		/// <summary>
		/// Called when the state returns to a scaffolding state and on unload. It empties both
		/// lists, so AddProps and AddEffects start fresh.
		/// </summary>
		public void RemoveEffectsAndProps()
		{
			foreach(var eff in effects)
			{
				eff.Destroy();
			}
			effects.Clear();
			foreach(var eff in props)
			{
				eff.Destroy();
			}
			props.Clear();
		}

		public CivChallenge Model
		{
			get 
			{
				return model;
			}
		}
	}
}
