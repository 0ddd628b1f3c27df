/*
 * Base for renderables that draw flat coloured bands between two planet contours. Each render
 * clears the vertex list and has the subclass refill it through AddBands and AddBand. The result
 * is drawn as a triangle list with a vertex-coloured basic effect, using the camera's view and
 * projection, alpha blending, no depth test and no culling. Nothing is drawn when no band was
 * added.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using Reus.View.Contours;

namespace Reus.View.Components
{
	/// <summary>
	/// Draws coloured bands that follow the planet contours, rebuilt each frame from AddBands.
	/// </summary>
	public abstract class SurfaceBandComponent : GameComponent2D, IRenderable2D
	{
		/// <summary>
		/// The number of straight segments per patch width, which sets how closely a band follows
		/// the curve.
		/// </summary>
		private const int SegmentsPerPatch = 6;

		private readonly List<VertexPositionColor> vertices = new List<VertexPositionColor>();
		private BasicEffect effect;
		private uint renderEntry;

		protected PlanetContours Contours { get; private set; }

		public abstract int Layer { get; }

		public Vector3 Position
		{
			get { return Vector3.Zero; }
		}

		public float Angle
		{
			get { return 0f; }
		}

		public event EventHandler BeforeRender;

		protected abstract void AddBands();

		/// <summary>
		/// A band over the horizontal range from..to (0..1 around the planet) between two
		/// contours, each moved away from the centre by its offset.
		/// </summary>
		protected void AddBand(float from, float to, SurfaceContour inner, float innerOffset, SurfaceContour outer, float outerOffset, Color color)
		{
			// The segment count scales with the band's share of the planet: 0.1 of a 30-patch
			// contour gives ceil(0.1*30*6) = 18 segments. A band with zero or negative width still
			// gets one.
			int segments = Math.Max(1, (int)Math.Ceiling((to - from) * this.Contours.Contour.Length * SegmentsPerPatch));
			for (int i = 0; i < segments; i++)
			{
				// Each segment is a quad between the inner and outer contours at a and b, split
				// into the triangles (ia, oa, ob) and (ia, ob, ib). Culling is off, so the winding
				// order does not matter.
				float a = MathHelper.Lerp(from, to, i / (float)segments), b = MathHelper.Lerp(from, to, (i + 1) / (float)segments);
				Vector3 ia = Offset(inner.Evaluate(a), innerOffset), ib = Offset(inner.Evaluate(b), innerOffset);
				Vector3 oa = Offset(outer.Evaluate(a), outerOffset), ob = Offset(outer.Evaluate(b), outerOffset);
				this.vertices.Add(new VertexPositionColor(ia, color));
				this.vertices.Add(new VertexPositionColor(oa, color));
				this.vertices.Add(new VertexPositionColor(ob, color));
				this.vertices.Add(new VertexPositionColor(ia, color));
				this.vertices.Add(new VertexPositionColor(ob, color));
				this.vertices.Add(new VertexPositionColor(ib, color));
			}
		}

		private static Vector3 Offset(Vector2 point, float offset)
		{
			// Moves the point along its ray from the centre: positive offsets push it outward,
			// negative ones inward. A point at the origin has no direction and normalizes to NaN.
			return new Vector3(point + Vector2.Normalize(point) * offset, 0f);
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			this.Contours = Owner.Environment.Services.GetService<PlanetContours>();
			// Each component owns its own effect and disposes of it on unload.
			this.effect = new BasicEffect(GraphicsDevice) { VertexColorEnabled = true };
			this.renderEntry = RenderManager.RegisterRenderable(this);
		}

		protected override void OnUnload()
		{
			RenderManager.RemoveRenderable(this.renderEntry);
			this.effect.Dispose();
			base.OnUnload();
		}

		public void PreRender(ISceneCamera2D camera)
		{
		}

		public virtual void Render(ISceneCamera2D camera)
		{
			var handler = this.BeforeRender;
			if (handler != null)
				handler(this, EventArgs.Empty);

			// Bands are rebuilt every frame, so they follow contour and model changes without any
			// invalidation.
			this.vertices.Clear();
			this.AddBands();
			if (this.vertices.Count == 0)
				return;

			this.effect.View = camera.View;
			this.effect.Projection = camera.Projection;
			GraphicsDevice.BlendState = BlendState.AlphaBlend;
			GraphicsDevice.DepthStencilState = DepthStencilState.None;
			GraphicsDevice.RasterizerState = RasterizerState.CullNone;
			foreach (var pass in this.effect.CurrentTechnique.Passes)
			{
				pass.Apply();
				// AddBand always adds six vertices per segment, so the count divides evenly into
				// triangles.
				GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, this.vertices.ToArray(), 0, this.vertices.Count / 3);
			}
		}
	}
}
