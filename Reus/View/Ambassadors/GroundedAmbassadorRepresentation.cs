using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.Model;
using Reus.View.Common;
using Reus.View.Components;

namespace Reus.View.Ambassadors
{
	/// <summary>
	/// An ambassador waiting on its patch to be picked up by a giant.
	/// </summary>
	public class GroundedAmbassadorRepresentation : GameObject, IItemRepresentation<Ambassador>
	{
		public const string AtlasName = "Textures/Icons/Ambassadors/Icons";

		private TextureAtlasSpriteComponent sprite;

		public GroundedAmbassadorRepresentation(Ambassador ambassador)
		{
			this.Model = ambassador;
			var position = new SurfacePositionComponent(ambassador.Patch, 0.5f, 0.5f);
			this.Components.AddComponent(position);
			position.Scale = new Vector2(0.15f);
		}

		public Ambassador Model { get; private set; }

		public Patch Patch
		{
			get { return this.Model.Patch; }
		}

		/// <summary>
		/// The sprite depends on content, so it is added before the components load.
		/// </summary>
		protected override void PreLoad()
		{
			base.PreLoad();
			var visuals = this.Environment.Services.GetService<ContentManager>().Load<RepresentationDefinitionDatabase>("Settings/View/Ambassadors");
			this.Components.AddComponent(this.sprite = new TextureAtlasSpriteComponent(AtlasName, visuals[this.Model.Definition.Visual].Icon, RenderLayers.Units));
		}

		public bool HitTest(Vector2 worldPosition)
		{
			return this.sprite.HitTest(worldPosition);
		}

		public void Highlight(bool highlight)
		{
			this.sprite.TintColor = highlight ? Color.LightBlue : Color.White;
		}
	}
}
