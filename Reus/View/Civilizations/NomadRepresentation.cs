/*
 * Draws a travelling group of nomads as three child objects (walker, donkey and boat), each with
 * its own sprite and surface position. It cross-fades between the walker pair and the boat
 * depending on whether the surface patch under them is ocean. OnLoad starts looping walk
 * animations, mirrors the sprites toward the model's direction, fades in the right starting form
 * and subscribes to the model's position changes; OnUnload removes that subscription. On each
 * position change the children move to the new horizontal position, the ocean check runs with a
 * one-second fade, and animation speeds are raised. The isBoat field is the state shared by these
 * steps.
 */
using System;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations;
using Reus.View.Components;
using Reus.View.Contours;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Civilizations
{
	public class NomadRepresentation : GameObject, IRepresentation<Nomads>
	{
		/// <summary>
		/// Horizontal surface offset added to the donkey's position both at construction and on
		/// every position update, so it always stays this far from the nomad.
		/// </summary>
		private const float DonkeyOffset = 0.0025f;

		public Nomads Model { get; set; }

		private readonly GameObject nomadObject;
		private readonly GameObject donkeyObject;
		private readonly GameObject boatObject;
		private readonly TextureAtlasSpriteComponent nomadSprite;
		private readonly TextureAtlasSpriteComponent donkeySprite;
		private readonly TextureAtlasSpriteComponent boatSprite;

		private AnimationController nomadController;
		private AnimationController donkeyController;
		private AnimationController boatController;

		/// <summary>
		/// True while the boat is the visible form. It starts false, and CheckIfNomadNeedsABoat
		/// only fades when the patch type disagrees with it.
		/// </summary>
		bool isBoat;

		public NomadRepresentation(Nomads model)
		{
			Model = model;

			nomadObject = new GameObject();
			donkeyObject = new GameObject();
			boatObject = new GameObject();

			nomadSprite = new TextureAtlasSpriteComponent("Textures/Villagers/Villagers", 2500);
			donkeySprite = new TextureAtlasSpriteComponent("Textures/Villagers/Villagers", 2500);
			boatSprite = new TextureAtlasSpriteComponent("Textures/Villagers/Villagers", 2500);

			nomadObject.Components.AddComponent(nomadSprite);
			nomadObject.Components.AddComponent(new SurfacePositionComponent(true) { HorizontalPosition = Model.HorizontalPosition, VerticalPosition = 0.55f });
			nomadObject.Components.AddComponent(new ShadowComponent("Flora/broad_tree_medium", 1));

			donkeyObject.Components.AddComponent(donkeySprite);
			donkeyObject.Components.AddComponent(new SurfacePositionComponent(true) { HorizontalPosition = Model.HorizontalPosition+DonkeyOffset, VerticalPosition = 0.55f });
			donkeyObject.Components.AddComponent(new ShadowComponent("Flora/broad_tree_medium", 1));

			boatObject.Components.AddComponent(boatSprite);
			boatObject.Components.AddComponent(new SurfacePositionComponent(true) { HorizontalPosition = Model.HorizontalPosition, VerticalPosition = 0.55f });

			Children.Add(nomadObject);
			Children.Add(donkeyObject);
			Children.Add(boatObject);

			Components.AddComponent(new Spatial2D());

			// Negating Direction mirrors the sprites: Direction 1 gives an X scale of -1/9, and
			// Direction -1 gives 1/9, while Y stays 1/9. OnLoad applies the same scale to all
			// three children again.
			nomadObject.Components.FindComponent<SurfacePositionComponent>().Scale = new Vector2(-Model.Direction / 9.0f, 1.0f / 9.0f);
			donkeyObject.Components.FindComponent<SurfacePositionComponent>().Scale = new Vector2(-Model.Direction / 9.0f, 1.0f / 9.0f);
			donkeyObject.Components.FindComponent<SurfacePositionComponent>().Scale = new Vector2(-Model.Direction / 9.0f, 1.0f / 9.0f);
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			var animationService = Environment.Services.GetService<IAnimationService>();

			//start walk animations
			var walkAnim = new AnimationClip<TextureAtlasSprite>(nomadSprite.Atlas.Animations["Nomad_Walk"], LoopBehavior.Repeat);
			// The controllers are kept so that OnModelPropertyChanged can change their playback
			// speed later.
			nomadController = animationService.StartAnimation(walkAnim, nomadObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));
			var walkDonkeyAnim = new AnimationClip<TextureAtlasSprite>(donkeySprite.Atlas.Animations["Nomad_Donkey_Walk"], LoopBehavior.Repeat);
			donkeyController = animationService.StartAnimation(walkDonkeyAnim, donkeyObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));
			var walkBoatAnim = new AnimationClip<TextureAtlasSprite>(boatSprite.Atlas.Animations["Nomad_Boat_Float_Walk"], LoopBehavior.Repeat);
			boatController = animationService.StartAnimation(walkBoatAnim, boatObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));

			nomadObject.Components.FindComponent<SurfacePositionComponent>().Scale = new Vector2(-Model.Direction / 9.0f, 1.0f / 9.0f);
			donkeyObject.Components.FindComponent<SurfacePositionComponent>().Scale = new Vector2(-Model.Direction / 9.0f, 1.0f / 9.0f);
			boatObject.Components.FindComponent<SurfacePositionComponent>().Scale = new Vector2(-Model.Direction / 9.0f, 1.0f / 9.0f);

			// The check runs with zero fade so that isBoat matches the current patch before a form
			// is chosen. The chosen form then fades in over three seconds, while the other is
			// hidden at once.
			CheckIfNomadNeedsABoat(0.0f);

			if (isBoat)
			{
				FadeInBoat(animationService, 3.0f);
				FadeOutNomad(animationService, 0.0f);
			}
			else
			{
				FadeInNomad(animationService, 3.0f);
				FadeOutBoat(animationService, 0.0f);
			}

			// Only position changes are observed; the matching removal is in OnUnload.
			Model.PropertyChanged[NomadProperties.Position] += OnModelPropertyChanged;
		}

		protected override void OnUnload()
		{
			Model.PropertyChanged[NomadProperties.Position] -= OnModelPropertyChanged;

			base.OnUnload();
		}

		private void OnModelPropertyChanged(object sender, Model.PropertyChangedEventArgs<NomadProperties> propertyChangedEventArgs)
		{
			// Runs before the children move, using the model's new position, so a shore crossing
			// fades over one second.
			CheckIfNomadNeedsABoat(1.0f);

			nomadObject.Components.FindComponent<SurfacePositionComponent>().HorizontalPosition = Model.HorizontalPosition;
			donkeyObject.Components.FindComponent<SurfacePositionComponent>().HorizontalPosition = Model.HorizontalPosition + DonkeyOffset;
			boatObject.Components.FindComponent<SurfacePositionComponent>().HorizontalPosition = Model.HorizontalPosition;

			// These fixed speeds replace whatever speed the controllers had, on every position
			// change.
			nomadController.Speed = 1.5f;
			donkeyController.Speed = 1.2f;
			boatController.Speed = 1.5f;
		}

		private void CheckIfNomadNeedsABoat(float fadeTime) {

			var animationService = Environment.Services.GetService<IAnimationService>();

			// The horizontal position is a fraction of the surface and is scaled to a patch index.
			// With 40 patches, 0.51 gives (int)20.4 = 20. The position must stay below 1.0 so the
			// index stays below Count.
			var patch = Model.GoalPatch.Planet.Surface [(int)(Model.HorizontalPosition * Model.GoalPatch.Planet.Surface.Count)];

			// Fades only on a transition, e.g. land to ocean while not yet a boat, so repeated
			// calls on the same patch type do nothing.
			if (patch.Type == Settings.Model.PatchType.Ocean && !isBoat) {
				
				FadeInBoat (animationService, fadeTime);
				FadeOutNomad (animationService, fadeTime);

				isBoat = true;

			} else if (patch.Type != Settings.Model.PatchType.Ocean && isBoat) {

				FadeOutBoat (animationService, fadeTime);
				FadeInNomad (animationService, fadeTime);

				isBoat = false;
			}
		}

		/// <summary>
		/// Fades the nomad and donkey to transparent over one second, and destroys the whole
		/// representation when a fade finishes. The boat is not faded here.
		/// </summary>
		public void FadeOut()
		{
			var animationService = Environment.Services.GetService<IAnimationService>();

			var fadeOut = new ColorFromToAnimation(Color.White, Color.Transparent, 1.0f);
			var fadeOutController = animationService.StartAnimation(fadeOut, nomadObject.Properties.Get<Color>(SpriteComponent.TintColorPropertyMeta));
			var fadeOut2 = new ColorFromToAnimation(Color.White, Color.Transparent, 1.0f);
			var fadeOutController2 = animationService.StartAnimation(fadeOut2, donkeyObject.Properties.Get<Color>(SpriteComponent.TintColorPropertyMeta));
			fadeOutController.AnimationFinished += (s, e) => { Destroy(); };
			fadeOutController2.AnimationFinished += (s, e) => { Destroy(); };
		}

		/// <summary>
		/// The nomad and donkey always fade together, so they appear and vanish as a pair. Each
		/// fade starts from a fixed colour, not from the current tint.
		/// </summary>
		void FadeOutNomad(IAnimationService animationService, float fadeTime = 1.0f) {

			var fadeOut = new ColorFromToAnimation (Color.White, Color.Transparent, fadeTime);
			animationService.StartAnimation (fadeOut, nomadObject.Properties.Get<Color> (SpriteComponent.TintColorPropertyMeta));
			var fadeOutDonkey = new ColorFromToAnimation (Color.White, Color.Transparent, fadeTime);
			animationService.StartAnimation (fadeOutDonkey, donkeyObject.Properties.Get<Color> (SpriteComponent.TintColorPropertyMeta));
		}

		void FadeInNomad(IAnimationService animationService, float fadeTime = 1.0f) {

			var fadeIn = new ColorFromToAnimation (Color.Transparent, Color.White, fadeTime);
			animationService.StartAnimation (fadeIn, nomadObject.Properties.Get<Color> (SpriteComponent.TintColorPropertyMeta));
			var fadeInDonkey = new ColorFromToAnimation (Color.Transparent, Color.White, fadeTime);
			animationService.StartAnimation (fadeInDonkey, donkeyObject.Properties.Get<Color> (SpriteComponent.TintColorPropertyMeta));

		}

		void FadeOutBoat(IAnimationService animationService, float fadeTime = 1.0f) {

			var fadeOut = new ColorFromToAnimation (Color.White, Color.Transparent, fadeTime);
			animationService.StartAnimation (fadeOut, boatObject.Properties.Get<Color> (SpriteComponent.TintColorPropertyMeta));

		}

		void FadeInBoat(IAnimationService animationService, float fadeTime = 1.0f) {

			var fadeIn = new ColorFromToAnimation (Color.Transparent, Color.White, fadeTime);
			animationService.StartAnimation (fadeIn, boatObject.Properties.Get<Color> (SpriteComponent.TintColorPropertyMeta));

		}
	}
}
