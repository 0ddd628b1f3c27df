/*
 * Draws a civilization's city centre sprite at an obstacle's surface position. The sprite is
 * chosen from the civilization type and a prosperity level from 1 to 3. OnLoad subscribes to
 * changes in population, wealth, technology and civ type, and OnUnload removes those same
 * handlers. Each sprite change also rebuilds the looping animation layers that the atlas holds for
 * that sprite name. A ruined civilization keeps whatever sprite and layers it last had.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using QuaviBex.Animation;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Civilizations
{
	internal class CitySquareRepresentation : GameObject
	{
		private const string DefaultCentre = @"Forest/centertree";
		/// <summary>
		/// Scale for each (type, prosperity level) pair. UpdateSprite looks up only Desert, Forest
		/// and Swamp with levels 1 to 3, so these keys must cover every such pair.
		/// </summary>
		private Dictionary<Tuple<PatchType, int>, Vector2> scales = new Dictionary<Tuple<PatchType, int>,Vector2>()
		{
			{ new Tuple<PatchType, int>(PatchType.Desert, 1),	new Vector2(0.8f) },
			{ new Tuple<PatchType, int>(PatchType.Desert, 2),	new Vector2(0.8f) },
			{ new Tuple<PatchType, int>(PatchType.Desert, 3),	new Vector2(0.95f) },
			{ new Tuple<PatchType, int>(PatchType.Forest, 1),	new Vector2(0.75f) },
			{ new Tuple<PatchType, int>(PatchType.Forest, 2),	new Vector2(0.75f) },
			{ new Tuple<PatchType, int>(PatchType.Forest, 3),	new Vector2(1.00f) },
			{ new Tuple<PatchType, int>(PatchType.Swamp, 1),	new Vector2(0.8f) },
			{ new Tuple<PatchType, int>(PatchType.Swamp, 2),	new Vector2(0.8f) },
			{ new Tuple<PatchType, int>(PatchType.Swamp, 3),	new Vector2(1.00f) }
		};

		/// <summary>
		/// The square's world position lifted into 3D with z = 0, for positioning sounds.
		/// </summary>
		public Microsoft.Xna.Framework.Vector3 SoundPosition
		{
			get
			{
				var pos = this.positionComponent.WorldPosition;
				
				return new Vector3(pos, 0);
			}
		}
		
		public CitySquareRepresentation(CivilizationRepresentation civrep, GenericObstacle squareObject)
		{
			this.positionComponent = new SurfacePositionComponent(squareObject.ObstaclePosition.X, squareObject.ObstaclePosition.Y, true, 0.0f);
			this.Components.AddComponent(this.positionComponent);

			this.civilization		= civrep.Model;

			// The scale is set on the position component here, and UpdateSprite also sets it per
			// type and level on this object.
			this.positionComponent.Scale = GameScale.CityBuildings;

			// The sprite name given here is replaced by UpdateSprite once OnLoad runs.
			this.sprite = new TextureAtlasSpriteComponent(@"Textures/Buildings/Buildings", @"idk", 0);
			this.Components.AddComponent(this.sprite);
			this.sprite.Layer = LayerConstants.ProductionBuilding;
		}

		private List<GameObject> animationLayers = new List<GameObject>();

		protected override void OnUnload()
		{
			this.civilization.PropertyChanged[CivilizationProperties.Population] -= this.OnProsperityChanged;
			this.civilization.PropertyChanged[CivilizationProperties.Wealth] -= this.OnProsperityChanged;
			this.civilization.PropertyChanged[CivilizationProperties.Technology] -= this.OnProsperityChanged;
			this.civilization.PropertyChanged[CivilizationProperties.CivType] -= this.CheckSprite;
			
			base.OnUnload();
		}

		/// <summary>
		/// Population, wealth and technology changes all recompute the level, and the sprite is
		/// rebuilt only if the level moved.
		/// </summary>
		private void OnProsperityChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			var oldLevel = this.prosperityLevel;

			this.prosperityLevel = 1;

			// Thresholds are 150 and 300: a Propsperity of 149 gives level 1, 200 gives 2 and 300
			// gives 3.
			if(this.civilization.Propsperity >= 150)
			{
				this.prosperityLevel = 2;

				if(this.civilization.Propsperity >= 300)
				{
					this.prosperityLevel = 3;
				}
			}

			if(oldLevel != this.prosperityLevel)
				this.UpdateSprite();
		}
		
		private void UpdateSprite()
		{
			if (civilization.Ruined)
				return;

			// Other civilization types show Forest_1 and skip the scale lookup, so they keep the
			// scale that is already set.
			if(this.civilization.CivilizationType != PatchType.Forest && this.civilization.CivilizationType != PatchType.Desert && this.civilization.CivilizationType != PatchType.Swamp)
			{
				sprite.SpriteName = @"Centers/Forest_1";

				UpdateAnimations();

				return;
			}

			// For example, a Desert civilization at level 2 shows Centers/Desert_2 at
			// GameScale.CityBuildings × 0.8.
			this.sprite.SpriteName = string.Format(@"Centers/{0}_{1}", this.civilization.CivilizationType, this.prosperityLevel);
			this.SetValue(Spatial2D.ScalePropertyMeta, GameScale.CityBuildings * scales[new Tuple<PatchType, int>(civilization.CivilizationType, prosperityLevel)]);
			this.UpdateAnimations();
		}
		private void CheckSprite(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			this.UpdateSprite();
		}

		private void UpdateAnimations()
		{
			if (civilization.Ruined)
				return;

			// Old layers are destroyed first so that repeated updates do not pile up animations.
			foreach(var layer in animationLayers)
			{
				layer.Destroy();
			}

			animationLayers.Clear();

			// The loop takes the last path segment of the sprite name, e.g. Desert_2, and probes
			// Desert_2a1, Desert_2a2 and so on. It stops at the first missing number, so a gap
			// hides any later layers.
			for(int i = 0;;i++)
			{
				var type = this.sprite.SpriteName.Split('/', '\\').Last();

				if (!this.sprite.Atlas.Animations.Contains(type+"a"+(i+1)))
					break;

				var animation = new AnimationClip<TextureAtlasSprite>(this.sprite.Atlas.Animations[type + "a" + (i + 1)], LoopBehavior.Loop);

				var animObj = new GameObject();
				// Each layer is a child drawn 3 units above the square, and its own sprite is
				// driven by the looping clip.
				animObj.Components.AddComponent(new Spatial2D(new Vector2(0,-3)));
				animObj.Components.AddComponent(new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", LayerConstants.ProductionBuilding));


				this.animationService.StartAnimation(
				                                                  animation,
				                                                  animObj.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));

				Children.Add(animObj);
				animationLayers.Add(animObj);
			}
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// The service has to be fetched before UpdateSprite below, because UpdateAnimations
			// uses it.
			this.animationService = this.Environment.Services.GetService<IAnimationService>();

			this.civilization.PropertyChanged[CivilizationProperties.Population] += this.OnProsperityChanged;
			this.civilization.PropertyChanged[CivilizationProperties.Wealth] += this.OnProsperityChanged;
			this.civilization.PropertyChanged[CivilizationProperties.Technology] += this.OnProsperityChanged;
			this.civilization.PropertyChanged[CivilizationProperties.CivType] += this.CheckSprite;

			this.UpdateSprite();
		}
		
		private bool enoughProsperity = false;
		/// <summary>
		/// Level 1 is the start, so the first UpdateSprite from OnLoad shows level 1 until a
		/// prosperity change arrives.
		/// </summary>
		private int prosperityLevel = 1;
		
		private readonly SurfacePositionComponent positionComponent;
		private readonly TextureAtlasSpriteComponent sprite;
		private IAnimationService animationService;
		private readonly Civilization civilization;

	}
}
