/*
 * Registers its owner with the render manager on fixed layer 2500 without drawing anything itself.
 * Each Render call only raises BeforeRender, so subscribers do the actual drawing. Position and
 * angle come from the owner's ITransformProvider, which is looked up once at load.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.Game2D;

namespace Reus.View.Components
{
	public class BuildingComponent : GameComponent2D, IRenderable2D
	{
		private ITransformProvider transformProvider;
		private uint renderEntry;

		public BuildingComponent()
		{
		}

		public Color TintColor
		{
			get { return Owner.GetValue(TintColorPropertyMeta); }
			set { Owner.SetValue(TintColorPropertyMeta, value); }
		}

		#region IRenderable2D Members

		protected override void OnLoad()
		{
			base.OnLoad();

			// The transform provider is cached here, so Position and Angle depend on the owner
			// having one when it loads.
			transformProvider = Owner.Components.FindComponent<ITransformProvider>();

			renderEntry = RenderManager.RegisterRenderable(this);
		}

		protected override void OnUnload()
		{
			// Removal comes before base.OnUnload, using the handle returned at registration.
			RenderManager.RemoveRenderable(renderEntry);

			base.OnUnload();
		}

        public void Render(ISceneCamera2D camera)
        {
            // Rendering is delegated entirely to BeforeRender handlers.
            OnBeforeRender(EventArgs.Empty);
        }

		public int Layer
		{
			get { return 2500; }
		}

		public int SubLayer
		{
			get { return 0; }
		}

		public Vector3 Position
		{
			// World depth goes into Z so the render manager can order this renderable by depth.
			get { return new Vector3(transformProvider.WorldPosition, transformProvider.WorldDepth); }
		}

		public float Angle
		{
			get { return transformProvider.WorldAngle; }
		}

		public bool Visible
		{
			get { return true; }
		}

		public event System.EventHandler BeforeRender;

		private void OnBeforeRender(System.EventArgs e)
		{
			System.EventHandler @event = this.BeforeRender;
			if (@event != null)
				@event(this, e);
		}

		public void PreRender(ISceneCamera2D camera)
		{

		}

		#endregion

		/// <summary>
		/// Tint is stored on the owner as a game property that defaults to white.
		/// </summary>
		public GamePropertyMetadata<Color> TintColorPropertyMeta = GamePropertyDatabase.CreateProperty("TintColor", "Appearance", null, Color.White);
	}
}
