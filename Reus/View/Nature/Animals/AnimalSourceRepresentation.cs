/*
 * Shows one animal source asset as a group of animated source sprites anchored to the surface,
 * plus one child object per animal living at the source. The constructor builds the anchored
 * container and the icon. OnLoad picks a visual description by the model's VisualName and fills
 * the container with one looping sprite per entry in Sources. It then initializes the icon and
 * mirrors the model's animal collection into child objects, keeping them in sync through
 * CollectionChanged. The map from animal to object lets a removal find and destroy the matching
 * child.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Reus.View.Common;
using Reus.View.Components;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Reus.Model.Animals;

using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Content;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Nature.Animals
{
	class AnimalSourceRepresentation : GameObject, IRepresentation<AnimalSourceAsset>
	{
		readonly AnimalSourceAsset source;
		AnimalVisualDescription descriptionFactory;
		IconComponent iconComponent;
		AnimationController animationController;
		GameObject sourceObject;

		Ticker ticker;
		TimeSpan nextAnimationTime;
		IAnimationService animationService;
	
		AnimationClip<TextureAtlasSprite> idleAnimation;

		CommonAssetVisuals commonAssetVisuals;

		readonly Dictionary<Animal, GameObject> animalsRepresentations = new Dictionary<Animal, GameObject>();

		public AnimalSourceRepresentation(AnimalSourceAsset source)
		{
			this.source = source;
			this.sourceObject = new GameObject();

			// Sources shallower than depth 1 draw on layer 1570 and deeper ones on 2500; within
			// the layer, children are sorted by Y.
			int layerIndex = this.source.Definition.WaterDepth < 1f ? 1570 : 2500;
			this.sourceObject.Components.AddComponent(new CompositRenderableComponent(layerIndex) { SortMode = CompositRenderableComponent.RenderableSortMode.Y });
			this.sourceObject.Components.AddComponent(new SurfacePositionComponent(this.source.Slot.PlanetPosition.X, this.source.Slot.PlanetPosition.Y, true));
			// 0.1 * 10/9 gives a scale of about 0.111 on both axes.
			this.sourceObject.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.1f * (10f / 9f)));

			base.Children.Add(this.sourceObject);

			this.Components.AddComponent(this.iconComponent = new IconComponent());
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			this.ticker = this.Environment.Services.GetService<Ticker>();

			this.nextAnimationTime = this.ticker.CurrentGameTime.TotalGameTime;

			var descriptions = ((ContentManager)this.Environment.Services.GetService<ReferencedContentManager>()).Load<AnimalVisualDescriptionDatabase>("Settings/View/Animals");
			AnimalVisualDescription description;
			descriptions.TryGetValue(this.Model.Definition.VisualName, out description);

			if (description != null)
			{
				this.descriptionFactory = description;
			}
			else
			{
				// An unknown visual name falls back to the database's first description.
				this.descriptionFactory = descriptions.FirstOrDefault();
			}

			this.animationService = this.Environment.Services.GetService<IAnimationService>();

			int sourceOffset = 0;
			foreach (var singleSource in this.descriptionFactory.Sources)
			{
				var singleSourceObject = new GameObject();
				singleSourceObject.Components.AddComponent(new Spatial2D());
				// Each sprite gets the next sourceOffset, so the first is created with 0, the
				// second with 1, and so on.
				var spriteComponent = new TextureAtlasSpriteComponent("Textures/Assets/Animals/AnimalSources", sourceOffset++);
				singleSourceObject.Components.AddComponent(spriteComponent);

				this.sourceObject.Children.Add(singleSourceObject);

				// If the atlas has no animation under this source's name, the indexer throws
				// KeyNotFoundException and a fixed clip name is used instead.
				try
				{
					this.idleAnimation = new AnimationClip<TextureAtlasSprite>(
						spriteComponent.Atlas.Animations[singleSource],
						LoopBehavior.Loop);
				}
				catch (KeyNotFoundException)
				{
					this.idleAnimation = new AnimationClip<TextureAtlasSprite>(
						spriteComponent.Atlas.Animations["Chicken_Source1_Layer1"],
						LoopBehavior.Loop);
				}
				// Both fields are overwritten on every pass, so after the loop they refer only to
				// the last source.
				this.animationController = this.animationService.StartAnimation(
					this.idleAnimation, singleSourceObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));
			}

			this.descriptionFactory.Icon.Initialize(this.iconComponent);

			this.Name = this.descriptionFactory.Name;
			
			// Animals already present are added directly; later changes arrive only through the
			// event.
			this.source.Animals.Foreach(this.AddAnimal);
			this.source.Animals.CollectionChanged += this.OnAnimalCollectionChanged;

			// CommonAssetVisuals receives a snapshot of the children at this moment, meaning the
			// container and the animal objects created so far; animals added later are not in that
			// list.
			this.commonAssetVisuals = new CommonAssetVisuals(
				this.Environment,
				this.Model,
				this.Children.ToList(),
				this.Model.Patch);
		}

		private void OnAnimalCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A replace action carries both lists, so the new animal is added and then the old one
			// is removed; a reset carries neither and changes nothing here.
			if (e.NewItems != null)
			{
				e.NewItems.OfType<Animal>().Foreach(this.AddAnimal);
			}
			if (e.OldItems != null)
			{
				e.OldItems.OfType<Animal>().Foreach(this.RemoveAnimal);
			}
		}

		#region IRepresentation<AnimalSourceAsset> Member

		public AnimalSourceAsset Model
		{
			get { return this.source; }
		}

		#endregion

		private void AddAnimal(Animal animal)
		{
			var rep = this.descriptionFactory.RepresentationFactory.CreateRepresentation(animal);
			// Animals for which the factory returns null get no child and are not tracked, so
			// RemoveAnimal later ignores them.
			if (rep == null)
			{
				return;
			}
			// Adding an animal that is already tracked makes Dictionary.Add throw.
			this.animalsRepresentations.Add(animal, rep);
			base.Children.Add(rep);
		}

		private void RemoveAnimal(Animal animal)
		{
			GameObject rep;
			if (!this.animalsRepresentations.TryGetValue(animal, out rep))
			{
				return;
			}
			rep.Destroy();
			this.animalsRepresentations.Remove(animal);
		}

		protected override void OnUnload()
		{
			this.commonAssetVisuals.Unload();
			base.OnUnload();
		}
	}
}
