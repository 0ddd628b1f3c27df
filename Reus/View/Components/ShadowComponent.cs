/*
 * Gives its owner a shadow sprite that a shadow service draws. On load it takes the sprite from
 * the shadow atlas, using the placeholder when the name is absent, and finds the owner's
 * transform. It registers with a service chosen by transform type: backdrop and background strip
 * objects go to the background shadow manager, all others to the shadow service; unload
 * unregisters. Opacity is stored as a property on the owner.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Components
{
	/// <summary>
	/// A shadow under its owner: a sprite of the shadow atlas, drawn by the shadow service at the
	/// owner's position and rotation. Objects on the background strips cast onto the background.
	/// </summary>
	public class ShadowComponent : GameComponent2D
	{
		public const string AtlasName = "Textures/Shadows/Shadows";

		/// <summary>
		/// With a default of 1, a shadow is fully opaque until its opacity is set.
		/// </summary>
		public static readonly GamePropertyMetadata<float> OpacityPropertyMeta =
			GamePropertyDatabase.CreateProperty("ShadowOpacity", "Appearance", null, 1f);

		private readonly string spriteName;
		/// <summary>
		/// Multiplied with the owner's world scale when the shadow is drawn.
		/// </summary>
		private readonly float scale;
		private IShadowService service;

		public ShadowComponent(string spriteName, float scale = 1f)
		{
			this.spriteName = spriteName;
			this.scale = scale;
		}

		public float Opacity
		{
			get { return Owner.GetValue(OpacityPropertyMeta); }
			set { Owner.SetValue(OpacityPropertyMeta, value); }
		}

		public TextureAtlasSprite Sprite { get; private set; }

		public ITransformProvider Transform { get; private set; }

		public float Scale
		{
			get { return this.scale; }
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			var atlas = Content.Load<TextureAtlas>(AtlasName);
			TextureAtlasSprite sprite;
			this.Sprite = atlas.Sprites.TryGet(this.spriteName, out sprite) ? sprite : atlas.Sprites[TextureAtlasSpriteComponent.DefaultPlaceholderName];
			this.Transform = Owner.Components.FindComponent<ITransformProvider>();
			var services = Owner.Environment.Services;
			// The service is chosen once at load, so replacing the transform later does not move
			// the shadow to the other service.
			this.service = this.Transform is BackDropSurfacePositionComponent || this.Transform is BackgroundSurfacePositionComponent
				? services.GetService<BackgroundShadowComponent>()
				: services.GetService<IShadowService>();
			this.service.Add(this);
		}

		protected override void OnUnload()
		{
			this.service.Remove(this);
			base.OnUnload();
		}
	}
}
