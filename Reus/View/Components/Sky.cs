/*
 * Fills the background with a quad shaded by a color-gradient texture built from the current sky
 * mood. Every tick it averages the civilizations' Apathy and asks the gradient settings for the
 * matching mood. GetClearColor exposes that mood's color at 1.0. OnLoad registers for rendering
 * and ticking, caches effect parameters, builds the gradient texture and uploads a four-vertex
 * quad. OnUnload undoes the registrations and disposes the texture. Reloading either swappable
 * asset re-runs its configure method.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.Settings.View;
using Reus.View.Common;
using QuaviBex;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using QuaviBex.Content;
using QuaviBex.Extensions;
using QuaviBex.Collections;

namespace Reus.View.Components
{
	/// <summary>
	/// Renderes the gradient for the sky.
	/// </summary>
	public class Sky : GameComponent2D, IRenderable2D, ISynchronousTickable
	{
		/// <summary>
		/// The mood applied each time the gradient settings are loaded or swapped.
		/// </summary>
		private const string startMood = "Happy";

		private SkyGradient settings;
		private VertexBuffer vertices;
		private Effect effect;

		private EffectParameter view;
		private EffectParameter world;
		private EffectParameter projection;
		private EffectParameter gradientParam;
		private Texture2D colorGradient;

		private uint renderManagerEntry;
		private Planet model;

		public SkyGradient.Mood Mood { get; set; }
		#region IRenderable2D implementation
		public int Layer { get { return UnitViewLayer.Sky; } }

		public int SubLayer { get; set; }

		public Vector3 Position { get { return Vector3.Zero; } }

		public float Angle { get { return 0.0f; } }

		public bool Visible { get { return true; } }

		public event EventHandler BeforeRender;
		#endregion

		#region ISynchronousTickable implementation

		/// <summary>
		/// Averages Apathy across all civilizations; for example, 0.2 and 0.6 give 0.4. With no
		/// civilizations the average stays 0 rather than dividing by zero. This requires settings
		/// to be loaded, which OnLoad does before registering the tickable.
		/// </summary>
		public void Tick(GameTime gameTime)
		{
			var apathy = 0.0f;

			if (model.Civilizations.Count > 0) {
				apathy = model.Civilizations.Sum(c => (float)c.Apathy) / model.Civilizations.Count;
			}
			this.Mood = this.settings.GetMoodByApathy(apathy);
		}
		public IndexedListNode<ISynchronousTickable> tickerEntry { get; set; }
		#endregion

		private AssetHandle<Effect> skyEffectHandle;
		private AssetHandle<SkyGradient> skyGradientHandle;

		public bool InViewFrustrum { get; set; }

		public void CullAndLod(ISceneCamera2D camera)
		{
			this.InViewFrustrum = true;
		}

		public void PreCull(ISceneCamera2D camera)
		{
		}

		public void PreRender(ISceneCamera2D camera)
		{
		}

		public Sky(Planet model)
		{
			this.model = model;
		}

		/// <summary>
		/// Samples the current Mood's gradient at its 1.0 end, so the result follows the moods Tick
		/// picks.
		/// </summary>
		public Color GetClearColor()
		{
			return this.Mood.Gradient[1.0f];
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			
			this.renderManagerEntry = RenderManager.RegisterRenderable(this);

			this.skyEffectHandle = this.Content.LoadSwapable<Effect>("Effects/Sky");
			this.skyEffectHandle.Changed += ConfigureSkyEffect;
			// Both configure handlers are called once directly, so the effect handles, settings
			// and texture exist before ticking starts. They run again when their asset is swapped.
			this.ConfigureSkyEffect(this.skyEffectHandle, System.EventArgs.Empty);

			this.skyGradientHandle = this.Content.LoadSwapable<SkyGradient>("Settings/View/SkyGradient");
			this.skyGradientHandle.Changed += ConfigureSkyGradient;
			this.ConfigureSkyGradient(this.skyGradientHandle, EventArgs.Empty);

			this.tickerEntry = Ticker.RegisterTickable(this);

			// The quad spans -1 to 1 in X and Y, and its texture coordinates repeat those values.
			// It is drawn as a two-triangle strip in the order bottom-left, bottom-right,
			// top-left, top-right.
			this.vertices = new VertexBuffer(this.GraphicsDevice, typeof(VertexPositionTexture), 4, BufferUsage.WriteOnly);
			var verts = new VertexPositionTexture[this.vertices.VertexCount];

			verts[0] = new VertexPositionTexture(new Vector3(-1.0f, -1.0f, 0.0f), new Vector2(-1.0f, -1.0f));
			verts[1] = new VertexPositionTexture(new Vector3(1.0f, -1.0f, 0.0f), new Vector2(1.0f, -1.0f));
			verts[2] = new VertexPositionTexture(new Vector3(-1.0f, 1.0f, 0.0f), new Vector2(-1.0f, 1.0f));
			verts[3] = new VertexPositionTexture(new Vector3(1.0f, 1.0f, 0.0f), new Vector2(1.0f, 1.0f));

			this.vertices.SetData(verts);
		}

		/// <summary>
		/// A settings swap resets the mood to the start mood and rebuilds the gradient texture from
		/// it.
		/// </summary>
		private void ConfigureSkyGradient(object sender, EventArgs eventArgs)
		{
			this.settings = ((AssetHandle<SkyGradient>)sender).Asset;

			this.Mood = this.settings.GetMoodByName(startMood);
			this.ReloadColorAndPositions();
		}

		private void ReloadColorAndPositions()
		{
			// Disposes the previous texture before creating its replacement, so repeated reloads
			// do not keep old GPU textures alive.
			if (this.colorGradient != null && !this.colorGradient.IsDisposed) {
				this.colorGradient.Dispose();
				this.colorGradient = null;
			}
			
			this.colorGradient = ColorGradient.CreateTexture(this.GraphicsDevice, new[] { this.Mood.Gradient }, 200);
		}


		/// <summary>
		/// Re-caches the parameter handles from the new asset and selects its first technique,
		/// which Render applies.
		/// </summary>
		private void ConfigureSkyEffect(object sender, EventArgs eventArgs)
		{
			this.effect = ((AssetHandle<Effect>)sender).Asset;

			this.world = effect.Parameters["World"];
			this.view = effect.Parameters["View"];
			this.projection = effect.Parameters["Projection"];
			this.gradientParam = effect.Parameters["Gradient"];

			this.effect.CurrentTechnique = this.effect.Techniques[0];
		}

		protected override void OnUnload()
		{
			base.OnUnload();

			this.RenderManager.RemoveRenderable(this.renderManagerEntry);
			// Besides undoing both registrations and subscriptions, the gradient texture is
			// disposed, because this component created it.
			this.tickerEntry.Remove();

			this.skyEffectHandle.Changed -= this.ConfigureSkyEffect;
			this.skyGradientHandle.Changed -= this.ConfigureSkyGradient;

			if (this.colorGradient != null && !this.colorGradient.IsDisposed) {
				this.colorGradient.Dispose();
				this.colorGradient = null;
			}
		}

		public void Render(ISceneCamera2D camera)
		{
			OnBeforeRender(System.EventArgs.Empty);

			GraphicsDevice device = this.GraphicsDevice;
			// Scales the unit quad by the settings' Scale times the planet's sea level. For
			// example, Scale 3 with sea level 100 makes the quad span ±300.
			this.world.SetValue(Matrix.CreateScale(this.settings.Scale * this.model.SeaLevel));

			this.view.SetValue(camera.View);
			this.projection.SetValue(camera.Projection);
			this.gradientParam.SetValue(this.colorGradient);

			device.SetVertexBuffer(this.vertices);

			device.RasterizerState = RasterizerState.CullNone;
			device.BlendState = BlendState.Opaque;
			// Opaque blending with no depth test: the sky overwrites whatever lies beneath it on
			// screen.
			device.DepthStencilState = DepthStencilState.None;

			effect.CurrentTechnique.Passes[0].Apply();

			device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
		}

		protected void OnBeforeRender(System.EventArgs e)
		{
			var handler = this.BeforeRender;

			if (handler != null)
				handler.Invoke(this, e);
		}

	}
}
