/*
 * Draws one villager from its Guy model. It builds a tree of game objects: a root placed on the
 * surface, one sprite layer for each GuyAnimationComponent value, a bobbing thought cloud and,
 * when needed, a fire emitter. Model events drive the changes: a new animation state starts
 * per-layer animations, property changes toggle thought, fire and death, mine events move the
 * sprite tree, and sound events play or stop positioned sounds. OnLoad fetches the audio manager
 * and registers with the ticker, so it must run before sounds can play. After that, Tick copies
 * position, facing and animation speed from the model on every frame.
 */
#region Using Directives

using Reus.View.Components;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Mines;
using Reus.Settings.Model;
using Reus.Settings.View;
using Reus.View.Components;
using Reus.View.Nature.Mines;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Collections;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

using Vec2 = Microsoft.Xna.Framework.Vector2;
using Vec3 = Microsoft.Xna.Framework.Vector3;

#endregion

namespace Reus.View.Civilizations
{
	public class GuyRep : GameObject2D, ISynchronousTickable, IRenderable2D
	{
		/// <summary>
		/// Candidate body ids for male guys. The constructor picks one id from the table that
		/// matches the guy's sex, then turns it into a position in the sorted union of both tables.
		/// </summary>
		private static int[] MaleBodies = { 1, 2, 3, 4, 5, 12 };
		private static int[] FemaleBodies = { 7, 9, 11, 13, 14 };
		private static int[] MaleHeads = { 1, 2, 3, 4, 7 };
		private static int[] FemaleHeads = { 5, 6, 7 };

		/// <summary>
		/// Uniform scale given to the surface-position component. It applies to the whole
		/// representation, on top of the random per-layer scale.
		/// </summary>
		protected const float Scale = 8.88888884e-002f;
		private const float MinXSpeedToTurn = 0.03f;

		protected IndexedListNode<ISynchronousTickable> tickerEntry;
		protected uint renderEntry;
		protected GameEnvironment environment;
		protected readonly Spatial2D bodyTransform;

		public struct AnimationLayer
		{
			public GameObject GameObject;
			public AnimationController Controller;
			public TextureAtlasSpriteComponent SpriteComponent;
		}

		private Dictionary<GuyAnimationComponent, AnimationLayer> AnimationLayers;
		/// <summary>
		/// Random phase. If NextFloat returns 0.25, the phase is 0.25 × 2π = π/2.
		/// </summary>
		protected float offset = RandomHelper.NextFloat() * (float)(2 * Math.PI);
		/// <summary>
		/// Live sound instances grouped by event name. PlaySound adds to it, and each instance's
		/// Stopped or Stolen handler removes that instance again.
		/// </summary>
		private Dictionary<string, List<SoundEventInstance>> soundEvents = new Dictionary<string, List<SoundEventInstance>>();
		protected readonly GameObject spriteObject;
		/// <summary>
		/// Controllers of the animation started most recently. setAnimationSpeed and the duration
		/// scaling act only on these controllers.
		/// </summary>
		private List<AnimationController> currentControllers;

		private readonly int body;

		private readonly int head;

		protected TextureAtlasSpriteComponent thoughtSprite;
		protected TextureAtlasSpriteComponent cloudSprite;

		protected SurfacePositionComponent positionComponent;
		private ShadowComponent shadowComponent;
		private CompositRenderableComponent renderableComponent;

		protected GameObject thoughtObject;
		protected GameObject representation;
		protected Vec2 scale;
		protected GameObject2D fireParticle;
		private AudioManager audioManager;

		private Spatial2D thoughtCloudSpatial;
		/// <summary>
		/// A float that moves from 0 to 3 and back with ping-pong looping. UpdateCloud reads it to
		/// make the thought cloud bob.
		/// </summary>
		private IAnimation<float> thoughCloudHeightAnimation = new AnimationClip<float>(
			new SingleFromToAnimation(0, 3, 0.8f, new HermiteEase(EasingMode.EaseInOut), EndBehavior.Stop),
			LoopBehavior.PingPong);

		private GameObject thoughtCloudObject;
		private Spatial2D cloudSpatial;

		private Spatial2D thoughtSpatial;
		private float thoughtCloudHeight;
		/// <summary>
		/// Becomes false on every animation change, so that UpdateCloud measures the sprite heights
		/// again.
		/// </summary>
		private bool thoughtCloudHeightSet;

		public Guy Model { get; set; }

		private DelegateAnimationProperty<float> depthInOceanProperty;

		public GuyRep(Guy model, GameEnvironment environment)
		{
			this.environment = environment;

			this.Model = model;
			this.Model.AnimationStateChanged += OnAnimationChanged;

			representation = new GameObject();
			representation.Components.AddComponent(positionComponent = new SurfacePositionComponent(true));
			representation.Components.AddComponent(shadowComponent = new ShadowComponent("GeneralPurpose/s_2", 1));
			positionComponent.Scale = new Vec2(Scale);

			currentControllers = new List<AnimationController>();

			AnimationLayers = new Dictionary<GuyAnimationComponent, AnimationLayer>();

			int[] bodyPossibilities = Model.Male ? MaleBodies : FemaleBodies;
			int[] headPossibilities = Model.Male ? MaleHeads : FemaleHeads;

			int bodyIndex = bodyPossibilities[RandomHelper.NextInt32(0, bodyPossibilities.Length)];
			int headIndex = headPossibilities[RandomHelper.NextInt32(0, headPossibilities.Length)];

			// Maps the picked id to its index in the sorted, de-duplicated union of both tables.
			// Bodies 1,2,3,4,5,7,9,11,12,13,14 map a picked 12 to index 8. Heads 1..7 map a picked
			// 7 to index 6. StartAnimation later uses these indices to choose a variant.
			this.body = MaleBodies.Concat(FemaleBodies).Distinct().OrderBy(i => i).ToList().IndexOf(bodyIndex);
			this.head = MaleHeads.Concat(FemaleHeads).Distinct().OrderBy(i => i).ToList().IndexOf(headIndex);

			positionComponent.HorizontalPosition = Model.Position.X;
			positionComponent.VerticalPosition = Model.Position.Y;

			// Random stretch applied to every animation layer. With NextFloat returning 0.5 each
			// time, the scale is (0.775, 0.76).
			scale = new Vec2(0.75f + 0.05f * RandomHelper.NextFloat(), 0.68f + 0.16f * RandomHelper.NextFloat());

			spriteObject = new GameObject("Guy.Sprite");
			spriteObject.Components.AddComponent(bodyTransform = new Spatial2D());
			spriteObject.Components.AddComponent(renderableComponent = new CompositRenderableComponent(2500));
			representation.Children.Add(spriteObject);

			// Creates one child layer for each enum value. Each layer gets its own spatial and
			// atlas sprite, and the dictionary lets StartAnimation and Tick find the layer by
			// component.
			foreach (GuyAnimationComponent animationComponent in Enum.GetValues(typeof(GuyAnimationComponent)))
			{
				var animationLayer = new AnimationLayer();

				GameObject animationLayerGO = animationLayer.GameObject = new GameObject("Guy." + animationComponent);
				Spatial2D animationSpatial;

				animationLayerGO.Components.AddComponent(animationSpatial = new Spatial2D());
				animationSpatial.Scale = scale;

				animationLayerGO.Components.AddComponent(animationLayer.SpriteComponent = new TextureAtlasSpriteComponent("Textures/Villagers/Villagers", 0));
				spriteObject.Children.Add(animationLayerGO);

				AnimationLayers.Add(animationComponent, animationLayer);
			}

			// Only the two leg layers are tinted with the civilization's colour. All other layers
			// keep their untinted atlas colours.
			AnimationLayers[GuyAnimationComponent.LegFront].SpriteComponent.TintColor = Model.Civilization.Color;
			AnimationLayers[GuyAnimationComponent.LegBack].SpriteComponent.TintColor = Model.Civilization.Color;

			// The thought cloud hangs under spriteObject, so it moves with the sprite tree,
			// including when that tree is reparented into a mine.
			thoughtCloudObject = new GameObject("Guy.Sprite.ThoughtCloud");
			thoughtCloudSpatial = new Spatial2D(new Vec2(0, +0));

			thoughtCloudObject.Components.AddComponent(thoughtCloudSpatial);
			thoughtCloudObject.Components.AddComponent(new CompositRenderableComponent(2500));

			spriteObject.Children.Add(thoughtCloudObject);

			{
				GameObject cloudObject = new GameObject("Guy.Sprite.Cloud");
				cloudSpatial = new Spatial2D();

				cloudObject.Components.AddComponent(cloudSpatial);
				cloudSpatial.Scale = new Vec2(2 / 3.0f);

				cloudObject.Components.AddComponent(cloudSprite = new TextureAtlasSpriteComponent("Textures/Icons/Indicators/Indicators", "squarecloud", 2500));

				thoughtCloudObject.Children.Add(cloudObject);
				// The cloud and the icon both start hidden. OnThoughtChanged shows them once a
				// non-empty thought arrives.
				cloudSprite.Visible = false;

				thoughtObject = new GameObject("Guy.Sprite.Thought");
				thoughtSpatial = new Spatial2D();

				thoughtObject.Components.AddComponent(thoughtSpatial);
				thoughtSpatial.Scale = new Vec2(1.3f);

				thoughtObject.Components.AddComponent(thoughtSprite = new TextureAtlasSpriteComponent("Textures/Icons/Conversation/Conversation", "apple", 2500));

				thoughtCloudObject.Children.Add(thoughtObject);

				thoughtSprite.Visible = false;

				model.PropertyChanged[GuyProperties.OnFire] += OnFireChanged;
				model.PropertyChanged[GuyProperties.Thought] += OnThoughtChanged;
				model.PropertyChanged[GuyProperties.Dead] += OnDied;

				this.Model.EnteredMine += OnMineEnteredOrLeft;
				this.Model.GatherFromPlant += OnGatherFromPlant;

				this.Children.Add(representation);

				this.Model.EmitSound += OnEmitSound;
				this.Model.StopSound += OnStopSound;
				this.Model.StopAllSounds += OnStopAllSounds;
			}
		}

		/// <summary>
		/// Hides the shadow and moves the sprite to render layer 1570. It then animates
		/// DepthInOcean from 1 down to 0, passing the absolute patch elevation as the third
		/// argument, so elevations -2 and 2 produce the same animation.
		/// </summary>
		protected virtual void OnDied(object sender, PropertyChangedEventArgs<GuyProperties> e)
		{
			IAnimationService animationService = environment.Services.GetService<IAnimationService>();

			shadowComponent.Opacity = 0;
			renderableComponent.Layer = 1570;

			var animation = new SingleFromToAnimation(1, 0, Math.Abs(Model.Patch.Elevation));

			animationService.StartAnimation(animation, depthInOceanProperty = new DelegateAnimationProperty<float>(() => positionComponent.DepthInOcean, (v) => positionComponent.DepthInOcean = v));
		}

		/// <summary>
		/// Bushes get the standing gather animation. Every other flora type gets the sitting one.
		/// </summary>
		private void OnGatherFromPlant(object sender, GatherFromPlantEventArgs e)
		{
			switch (e.Plant.Definition.FloraType)
			{
			case FloraAssetType.Bush:
				Model.SetAnimationState("Gatherer_Process_Stand");
				break;
			default:
				Model.SetAnimationState("Gatherer_Process_Sit");
				break;
			}
		}

		private void OnMineEnteredOrLeft(object sender, MineEnteredEventArgs e)
		{
			// The sprite tree is detached from its current parent before it is added again, so it
			// never has two parents.
			spriteObject.Parent.Children.Remove(spriteObject);

			if (e.Entered)
			{
				var minngMgr = Environment.Services.GetService<MineRepresentationManager>();
				var mineRep = minngMgr.GetRepresentationOf(e.Mine);
				// Entering a mine that has no representation throws, and by then the sprite has
				// already been detached.
				if (mineRep == null) throw new NullReferenceException("Tried to enter a mine that has no visual representation");

				mineRep.Underground.Children.Add(spriteObject);
				var size = mineRep.Underground.Children[0].Components.FindComponent<SpriteComponent>().GetOrigin();
				// Offsets the miner from the origin of the underground's first child sprite, then
				// flips y. For example, an origin of (40,30) and a MinerOrigin of (50,10) give
				// (10,-20), which becomes (10,20).
				bodyTransform.Position = new Vec2(1, -1) * (-size + mineRep.Description.MinerOrigin);


				spriteObject.Components.FindComponent<CompositRenderableComponent>().Layer = 3402;
			}
			else
			{
				// Leaving puts the sprite back under the representation. It resets the offset and
				// restores layer 2500, the value the constructor set.
				representation.Children.Add(spriteObject);
				bodyTransform.Position = Vec2.Zero;
				spriteObject.Components.FindComponent<CompositRenderableComponent>().Layer = 2500;

			}

		}

		private void OnEmitSound(object sender, EmitSoundEventArgs e)
		{
			PlaySound(e.EventName);
		}

		/// <summary>
		/// audioManager is assigned only in OnLoad, so this relies on the guy being loaded. The
		/// instance starts at the guy's current world position, and UpdatePosition moves it on
		/// later frames.
		/// </summary>
		private void PlaySound(string eventName)
		{
			SoundEventInstance instance =
				audioManager.CreateEvent("GNT_Sounds", eventName);

			instance.Position = new Vec3(positionComponent.WorldPosition, 0);

			List<SoundEventInstance> events;

			if (!soundEvents.TryGetValue(eventName, out events))
			{
				events = new List<SoundEventInstance>();
				events.Add(instance);
				soundEvents.Add(eventName, events);
			}
			else
			{
				events.Add(instance);
			}

			// The handlers capture this name's list, so a finished or stolen instance leaves the
			// dictionary's list without another lookup.
			instance.Stopped += (s, evt) => events.Remove(instance);
			instance.Stolen += (s, evt) => events.Remove(instance);

			instance.Play();
		}

		private void OnStopSound(object sender, EmitSoundEventArgs e)
		{
			List<SoundEventInstance> events;
			if (soundEvents.TryGetValue(e.EventName, out events))
			{
				// Iterates a copy, because the Stopped handler removes instances from the very
				// list being stopped.
				foreach (var instance in events.ToArray())
				{
					instance.Stop();
				}
			}
		}

		private void OnStopAllSounds(object sender, EventArgs e)
		{
			foreach (var events in soundEvents.Values)
			{
				foreach (var instance in events.ToArray())
				{
					instance.Stop();
				}
			}
		}

		/// <summary>
		/// Looks up the named animation, starts it on every layer, and clears the cached cloud
		/// height, because new sprites can have different heights.
		/// </summary>
		protected virtual void OnAnimationChanged(object sender, AnimationStateChangedEventArgs e)
		{
			var animationService = environment.Services.GetService<IGuyAnimationService>();
			GuyAnimation animation = animationService.RetrieveAnimation(e.NewState);
			StartAnimation(animation, e);

			// When animation changes, so does the height of the cloud and the await animation
			thoughtCloudHeightSet = false;
		}

		/// <summary>
		/// Each layer that the animation contains gets a new controller and becomes visible. Layers
		/// it does not contain are hidden. A layer skipped for the guy's sex is left as it was.
		/// </summary>
		private void StartAnimation(GuyAnimation animation, AnimationStateChangedEventArgs ev)
		{
			var animationService = environment.Services.GetService<IAnimationService>();

			currentControllers.Clear();

			foreach (GuyAnimationComponent component in Enum.GetValues(typeof(GuyAnimationComponent)))
			{
				var animationLayer = AnimationLayers[component];
				if (animation.Contains(component))
				{
					// Dont bother with back leg animation if the guy is male
					bool gentileOnly = component == GuyAnimationComponent.LegBack || component == GuyAnimationComponent.HandBack;
					bool machoOnly = component == GuyAnimationComponent.LegFront || component == GuyAnimationComponent.HandFront;

					if (gentileOnly && Model.Male || machoOnly && !Model.Male)
					{
						continue;
					}

					// Variant choice: Head uses the stored head index. RespectiveBody uses 1 for a
					// soldier with a gun, 0 for any other soldier, and the stored body index
					// otherwise. All other layers use 0. The index is then clamped to the last
					// variant, so body 8 in a three-variant clip becomes 2.
					int componentIndex = 0;

					if (component == GuyAnimationComponent.Head)
					{
						componentIndex = head;
					}

					if (component == GuyAnimationComponent.RespectiveBody)
					{
						if (Model.IsSoldier)
						{
							componentIndex = Model.Item == Item.Gun ? 1 : 0;
						}
						else
						{
							componentIndex = body;
						}
					}

					componentIndex = Math.Min(componentIndex, animation[component].Length - 1);

					if (component == GuyAnimationComponent.Item)
					{
						// The Item layer picks its variant from the numeric value of Model.Item,
						// and the call below clamps it to the clip's range.
						componentIndex = (int)Model.Item;
					}

					animationLayer.Controller = animationService.StartAnimation(
					   animation[component, Math.Min(componentIndex, animation[component].Length - 1)],
					   animationLayer.GameObject.Properties.Get<QuaviBex.Graphics.TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta),
					   null);

					currentControllers.Add(animationLayer.Controller);

					animationLayer.SpriteComponent.Visible = true;
				}
				else
				{
					animationLayer.SpriteComponent.Visible = false;
				}
			}

			// A requested duration rescales every controller by the body clip's length divided by
			// that duration. A 2 s clip asked to last 4 s runs at half speed. Otherwise a non-unit
			// speed is set directly.
			if (ev.AnimationDuration != 0)
			{
				currentControllers.ForEach(c => c.Speed *= (float)(animation[GuyAnimationComponent.Body][0].Animation.TotalDuration.TotalSeconds / ev.AnimationDuration));
			}

			else if (ev.Speed != 1)
			{
				setAnimationSpeed(ev.Speed);
			}
		}

		private void setAnimationSpeed(float speed)
		{
			currentControllers.ForEach(c => c.Speed = speed);
		}

		private void OnThoughtChanged(object sender, PropertyChangedEventArgs<GuyProperties> e)
		{
			// An empty thought hides the cloud and the icon. Otherwise the thought text is used as
			// the icon's sprite name in the conversation atlas.
			bool thinking = !Model.Thought.Equals("");
			cloudSprite.Visible = thinking;
			thoughtSprite.Visible = thinking;

			if (thinking)
			{
				var guy = sender as Guy;
				thoughtSprite.SpriteName = guy.Thought;
			}
		}

		protected void OnFireChanged(object sender, PropertyChangedEventArgs<GuyProperties> e)
		{
			// Each change event toggles the fire emitter: an existing one is removed, otherwise one is added.
			if (fireParticle != null)
			{
				Children.Remove(fireParticle);
				fireParticle = null;
				return;
			}

			// The emitter is created as a child of this object, with its position set 2 units up
			// through the named property.
			fireParticle = new GameObject2D();
			fireParticle.Components.AddComponent(new Spatial2D());
			fireParticle.Components.AddComponent(new ParticleSystemComponent("particles/fire", 2500, 0.0f));

			fireParticle.SetValue("Position", new Vec2(0, 2f));

			Children.Add(fireParticle);
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// Keeps both registration handles, because OnUnload needs them to unregister.
			tickerEntry = Ticker.RegisterTickable(this);
			renderEntry = RenderManager.RegisterRenderable(this);

			var animationService = Environment.Services.GetService<IGuyAnimationService>();

			GuyAnimation animation = animationService.RetrieveAnimation("Walk");
			// Starts walking with duration 0 and speed 1, so StartAnimation applies no rescaling.
			StartAnimation(animation, new AnimationStateChangedEventArgs("", "Walk", 0, 1));

			this.audioManager = Environment.Services.GetService<AudioManager>();
			if (!string.IsNullOrWhiteSpace(Model.IdleSound))
			{
				PlaySound(Model.IdleSound);
			}
		}

		protected override void OnUnload()
		{
			tickerEntry.Remove();
			RenderManager.RemoveRenderable(renderEntry);

			// Stops every tracked instance. It iterates copies because the Stopped handlers shrink
			// the lists.
			foreach (var events in soundEvents.Values)
			{
				foreach (var instance in events.ToArray())
				{
					instance.Stop();
				}
			}

			base.OnUnload();
		}

		public virtual void Tick(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// The cloud is updated only while a thought is shown.
			if (thoughtSprite.Visible)
				UpdateCloud(gameTime);

			// When the model gives no facing, the sign of the rounded value round(16.67 × Speed.X)
			// is used. A speed of 0.02 gives 0.33, which rounds to 0 and keeps the current flip. A
			// speed of 0.04 gives 0.67, which rounds to 1. At exactly 0.03 the value 0.5 rounds to
			// even, 0.
			int dir = Model.FacingDirection != 0 ?
				Model.FacingDirection :
				Math.Sign(Math.Round(0.5f / MinXSpeedToTurn * Model.Speed.X)); // This is ow we stop a turn early when running etc

			
				if (dir != 0)
				{
					// A dedicated guy uses the opposite flip rule from other guys, and all layers
					// share one flip.
					var flip = Model.IsDedicated ? dir < 0 : dir > 0;

					AnimationLayers.Values.Foreach(al => al.SpriteComponent.FlipHorizontally = flip);
				} 
			

			UpdatePosition(gameTime);

			// Set the animation speed according to how fast the Guy is running.
			// not running, move slower
			if (Model.Dying)
			{
				setAnimationSpeed(1.0f);
			}
			else if (!Model.OnGoal)
			{
				setAnimationSpeed(5 * Math.Abs(Model.Speed.X) + 3 * Math.Abs(Model.Speed.Y));
			}
		}

		protected virtual void UpdatePosition(Microsoft.Xna.Framework.GameTime gameTime)
		{
			positionComponent.HorizontalPosition = Model.Position.X;
			positionComponent.VerticalPosition = Model.Position.Y;

			// Moves every playing sound instance to the guy's current world position.
			var all = soundEvents.SelectMany(s => s.Value);
			foreach (var s in all)
			{
				if (s.IsPlaying) s.Position = new Vec3(positionComponent.WorldPosition, 0);
			}
		}

		private void UpdateCloud(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (!thoughtCloudHeightSet)
			{
				var body = AnimationLayers[GuyAnimationComponent.RespectiveBody].SpriteComponent;
				var head = AnimationLayers[GuyAnimationComponent.Head].SpriteComponent;

				// The cloud height is cached only once both the body and head sprites exist. Until
				// then it stays at its last value.
				if (body.Sprite != null && head.Sprite != null)
				{
					thoughtCloudHeight = (body.Sprite.SourceRectangle.Height + head.Sprite.SourceRectangle.Height);
					thoughtCloudHeightSet = true;
				}
			}

			float xoffset = 0;
			float yoffset = 0;
			float angle = 0;

			thoughCloudHeightAnimation.GetValue(gameTime.TotalGameTime, ref xoffset, ref yoffset, ref angle);

			// Cloud height is the body plus head sprite height, plus the bob, plus 40. For
			// example, 60 + 30 + 1.5 + 40 = 131.5.
			thoughtCloudSpatial.Position = new Vec2(0, thoughtCloudHeight + yoffset + 40);
			cloudSpatial.Scale = new Vec2(1);
			thoughtCloudSpatial.Scale = new Vec2(0.75f);
			thoughtSpatial.Position = new Vec2(0, 3);
		}

		#region IRenderableComponent interface

		public void PreRender(QuaviBex.Graphics.ISceneCamera2D camera)
		{
		}

		public void Render(QuaviBex.Graphics.ISceneCamera2D camera)
		{
		}

		/// <summary>
		/// Returns the world position for a given surface position by briefly setting the component
		/// to it, reading WorldPosition, then restoring the previous coordinates.
		/// </summary>
		private Microsoft.Xna.Framework.Vector2 Hack(Microsoft.Xna.Framework.Vector2 pos)
		{
			var currentPos = positionComponent.Position;
			positionComponent.HorizontalPosition = pos.X; positionComponent.VerticalPosition = pos.Y;
			var newpos = positionComponent.WorldPosition;
			positionComponent.HorizontalPosition = currentPos.X; positionComponent.VerticalPosition = currentPos.Y;

			return newpos;
		}

		/// <summary>
		/// Render-interface values are fixed: layer 2500, no angle, always visible and in view, at
		/// the model's position with z set to 0. The pre-render, render and cull methods have empty
		/// bodies.
		/// </summary>
		public int Layer { get { return 2500; } }

		public Vec3 Position { get { return new Vec3(Model.Position, 0); } }

		public float Angle { get { return 0f; } }

		public bool Visible { get { return true; } }

		public event EventHandler BeforeRender;

		public bool InViewFrustrum { get { return true; } }

		public void PreCull(QuaviBex.Graphics.ISceneCamera2D camera)
		{ }

		public void CullAndLod(QuaviBex.Graphics.ISceneCamera2D camera)
		{ }

		#endregion
	}
}
