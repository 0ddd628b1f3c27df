/*
 * Places a civilization's border marker on the planet surface, at the patch where its reach ends
 * on the left or right side and near the top or bottom of the surface. The marker shows a land
 * sprite or a pair of animated buoys, depending on whether that border patch is ocean. Reach
 * changes on the civilization move the marker and re-subscribe to Owner changes on the new border
 * patch. Both kinds of change recompute which sprites are visible.
 */
using System;
using QuaviBex.Game;
using Reus.Model.Civilizations;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using Reus.View.Nature;
using Reus.View.Common;
using Reus.Model;
using Reus.Settings.Model;
namespace Reus.View.Civilizations
{
	public class ReachRepresentation : GameObject
	{
		public bool Left { get; set; }
		public bool Top { get; set; }
		public Civilization Model { get; set; }
		private Reus.View.Components.SurfacePositionComponent position;
		private GameObject borderObjectLand;
		private GameObject borderObjectWater;
		private GameObject buoyObject1;
		private GameObject buoyObject2;
		/// <summary>
		/// The single border patch whose Owner changes are subscribed; it stays null until the
		/// first OnReachChanged call.
		/// </summary>
		private Reus.Model.Patch listenedPatch = null;
		/// <summary>
		/// Water status from the last visibility update; OnReachChanged compares against it so
		/// sprites are only refreshed when the status flips.
		/// </summary>
		private bool inWater;
		/// <summary>
		/// The flag buoy's sprite component; its atlas also supplies the animation clips for both
		/// buoys in OnLoad.
		/// </summary>
		private TextureAtlasSpriteComponent buoyAtlasComponent;
		/// <summary>
		/// The origin of the civilization's borders, which can be slightly off to the left or to the
		/// right.
		/// </summary>
		/// <param name="model">The civilization model</param>
		/// <param name="isLeft">Wether this is the left or right border</param>
		public ReachRepresentation(Civilization model, bool isLeft, bool isTop)
		{
			this.Model = model;
			this.Left = isLeft;
			this.Top = isTop;
			position = new SurfacePositionComponent(true);
			this.Components.AddComponent(position);
			// The left border adds ReachLeft.Span to the center index and the right border
			// subtracts ReachRight.Span, then divides by the patch count: center 10, left span 3,
			// 40 patches gives 13/40 = 0.325.
			position.HorizontalPosition = (float)(Model.Center.Index + (Left ? Model.ReachLeft.Span : -Model.ReachRight.Span)) / (float)model.Planet.PlanetPatchCount;
			position.VerticalPosition = Top ? 0.9f : 0.1f;
			// A negative X scale mirrors the left marker so the two borders face opposite ways.
			position.Scale = new Vector2((Left ? -1 : 1) * GameScale.CityBuildings.X, GameScale.CityBuildings.Y);
			model.PropertyChanged[CivilizationProperties.Reach] += (s, e) => OnReachChanged();
			borderObjectLand = new GameObject();
			borderObjectWater = new GameObject();
			buoyObject1 = new GameObject();
			buoyObject2 = new GameObject();
			// Both buoys are children of this object, so they inherit its 1/1.5 scale and its
			// drift.
			borderObjectWater.Components.AddComponent(new Spatial2D(Vector2.Zero, 0, new Vector2(1 / 1.5f), 0));
			borderObjectWater.Components.AddComponent(new DriftComponent(10f));
			this.Children.Add(borderObjectWater);
			buoyObject1.Components.AddComponent(new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", 2500));
			buoyObject2.Components.AddComponent(buoyAtlasComponent = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", 2500));
			buoyObject1.Components.AddComponent(new Spatial2D());
			buoyObject2.Components.AddComponent(new Spatial2D());
			borderObjectWater.Children.Add(buoyObject1);
			borderObjectWater.Children.Add(buoyObject2);
			// Only the second buoy (the flag) takes the civilization's color; the first buoy keeps
			// its untinted sprite.
			buoyAtlasComponent.TintColor = Model.Color;
			// Civilization types not listed in the switches keep this sprite, in both the top and
			// the bottom branch.
			string stringType = "Border/Forest_tower";
			if (Top)
			{
				switch (Model.CivilizationType)
				{
					case PatchType.Forest:
						stringType = "Border/Forest_tower";
						break;
					case PatchType.Swamp:
						stringType = "Border/Swamp_tower_horizon";
						break;
					case PatchType.Desert:
						stringType = "Border/Desert_tower";
						break;
				}
			}
			else
			{
				switch (Model.CivilizationType)
				{
					case PatchType.Forest:
						stringType = "Border/Forest_bunker";
						break;
					case PatchType.Swamp:
						stringType = "Border/Swamp_bunker";
						break;
					case PatchType.Desert:
						stringType = "Border/Desert_bunker";
						break;
				}
			}
			borderObjectLand.Components.AddComponent(new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", stringType, 2500));
			borderObjectLand.Components.AddComponent(new Spatial2D());
			this.Children.Add(borderObjectLand);
		}
		protected override void OnLoad()
		{
			base.OnLoad();
			var animationService = this.Environment.Services.GetService<IAnimationService>();
			animationService.StartAnimation(
				new AnimationClip<TextureAtlasSprite>(buoyAtlasComponent.Atlas.Animations["watertower_anim"], LoopBehavior.OneShot),
				buoyObject1.Properties.Get(TextureAtlasSpriteComponent.SpritePropertyMeta)
				);
			animationService.StartAnimation(
				new AnimationClip<TextureAtlasSprite>(buoyAtlasComponent.Atlas.Animations["watertower_flag"], LoopBehavior.OneShot),
				buoyObject2.Properties.Get(TextureAtlasSpriteComponent.SpritePropertyMeta)
				);
			// OnReachChanged refreshes visibility only when the water status differs from inWater,
			// which starts false, so a land border would otherwise never get its initial
			// visibility set.
			OnReachChanged();
			InvalidateSprite();
		}
		protected override void OnUnload()
		{
			base.OnUnload();
			listenedPatch.PropertyChanged[Reus.Model.PatchProperties.Owner] -= InvalidateSprite;
		}
		public void OnReachChanged()
		{
			// Same patch formula as the constructor and InvalidateSprite, so the marker, the
			// listener and the visibility check all use one patch.
			Reus.Model.Patch newPatch = Model.Planet.Surface[Model.Center.Index + (this.Left ? Model.ReachLeft.Span : -Model.ReachRight.Span)];
			position.HorizontalPosition = newPatch.RelativeIndex;
			// The old patch is unsubscribed before the new one is subscribed, so at most one patch
			// drives this marker at a time.
			if (listenedPatch != null)
				listenedPatch.PropertyChanged[Reus.Model.PatchProperties.Owner] -= InvalidateSprite;
			newPatch.PropertyChanged[Reus.Model.PatchProperties.Owner] += InvalidateSprite;
			listenedPatch = newPatch;
			bool newWaterStatus = newPatch.Type == PatchType.Ocean;
			if (inWater != newWaterStatus)
				InvalidateSprite();
		}
		private void InvalidateSprite(object sender, Reus.Model.PropertyChangedEventArgs<PatchProperties> e)
		{
			InvalidateSprite();
		}
		private void InvalidateSprite()
		{
			int patchIndex = Model.Center.Index + (this.Left ? Model.ReachLeft.Span : -Model.ReachRight.Span);
			// Ocean shows both buoys and hides the land sprite; any other patch type does the
			// reverse.
			inWater = Model.Planet.Surface[patchIndex].Type == PatchType.Ocean;
			if (inWater)
			{
				borderObjectLand.Components.FindComponent<SpriteComponent>().Visible = false;
				buoyObject1.Components.FindComponent<SpriteComponent>().Visible = true;
				buoyObject2.Components.FindComponent<SpriteComponent>().Visible = true;
			}
			else
			{
				buoyObject1.Components.FindComponent<SpriteComponent>().Visible = false;
				buoyObject2.Components.FindComponent<SpriteComponent>().Visible = false;
				borderObjectLand.Components.FindComponent<SpriteComponent>().Visible = true;
			}
		}
	}
}
