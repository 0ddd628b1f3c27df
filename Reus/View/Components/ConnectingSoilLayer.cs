/*
 * Fills the band between a soil contour and a connecting contour with one interior color. Each
 * edge of the main contour is paired with three samples of the connecting contour, and the pairs
 * form a triangle strip. The strip is rebuilt lazily when either contour changes, when the color
 * changes, or after a device reset. Drawing uses a stencil test and ignores depth.
 */
using System;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.View.Contours;
using Reus.View;
using Reus.View.Common;
using QuaviBex;
using QuaviBex.Game;
namespace Reus.View.Components
{
	public class ConnectingSoilLayer : CurvedSoilLayer, IPatchPalette
	{
		/// <summary>
		/// Pulls connecting samples slightly toward the origin so the band overlaps the inner
		/// contour a little.
		/// </summary>
		private const float ConnectingLengthScale = 0.99f;
		private readonly SurfaceContour connectingContour;
		public Color InteriorColor
		{
			get { return interiorColor; }
			set
			{
				interiorColor = value;
				// Setting the color only marks the vertices stale. The gradient array is built
				// once, in LoadContent.
				surfaceTrianglesValid = false;
			}
		}

		private bool surfaceTrianglesValid;
		private Color interiorColor;
		private DynamicVertexBuffer vertexBuffer;
		private int vertexCount;

		public ConnectingSoilLayer(SurfaceContour contour, SurfaceContour connectingContour, Color color, int layer) : base(contour, layer)
		{
			// Only the connecting contour is checked here; the main contour goes to the base
			// constructor.
			if (connectingContour == null)
				throw new ArgumentNullException("connectingContour");
			this.connectingContour = connectingContour;
			interiorColor = color;
			Palette = this;
			// A change to either contour invalidates the band, because its vertices come from
			// both.
			contour.Changed += (s, e) => surfaceTrianglesValid = false;
			connectingContour.Changed += (s, e) => surfaceTrianglesValid = false;
		}

		private QuaviBex.ColorGradient[] gradients;

		protected override void LoadContent()
		{
			base.LoadContent();
			// The gradient is captured from InteriorColor at this point, so a subclass must set
			// the color before calling base.LoadContent.
			gradients = new[] { new QuaviBex.ColorGradient(InteriorColor) };
			// Each edge writes at most 6 vertices: start, optional control and end, each paired
			// with a connecting sample.
			vertexBuffer = new DynamicVertexBuffer(GraphicsDevice, typeof(PatchVertex), Contour.Length * 6 + 2,
																	 BufferUsage.WriteOnly);
			vertexBuffer.GraphicsDevice.DeviceReset += (s, e) => surfaceTrianglesValid = false;
			DepthStencilState = new DepthStencilState()
			{
				DepthBufferEnable = false,
				DepthBufferWriteEnable = false,

				StencilEnable = true,
				StencilFunction = CompareFunction.NotEqual,
				StencilMask = 8,
				ReferenceStencil = 8,
				StencilPass = StencilOperation.Keep,
				StencilFail = StencilOperation.Keep,
			};
		}

		protected override void OnUnload()
		{
			base.OnUnload();
			// Null and disposed checks let unload run again without disposing twice.
			if (vertexBuffer != null && !vertexBuffer.IsDisposed)
			{
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			if (DepthStencilState != null && !DepthStencilState.IsDisposed)
			{
				DepthStencilState.Dispose();
				DepthStencilState = null;
			}
		}

		protected override void OnRenderInterior()
		{
			var device = GraphicsDevice;
			device.SetVertexBuffer(vertexBuffer);
			device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, vertexCount - 2);
		}

		protected override void ValidateTriangleCaches()
		{
			base.ValidateTriangleCaches();
			if (!surfaceTrianglesValid)
			{
				GenerateInteriorTriangles(0f);
				surfaceTrianglesValid = true;
			}
		}

		private void GenerateInteriorTriangles(float depth)
		{
			var vertices = new PatchVertex[vertexBuffer.VertexCount];
			int vertexCount = 0;

			// Each edge covers 1/Length of the connecting contour. With 4 edges, unit is 0.25 and
			// half is 0.125, so edge 1 samples at 0.125, 0.25 and 0.375.
			float unit = 1f / Contour.Length;
			float half = unit * .5f;
			var gradientIndex = new GradientIndex(0);

			for (int i = 0; i < Contour.Length; ++i)
			{
				float relativeIndex = i * unit;
				var edge = Contour[i];
				Vector2 connectingEdgeStart = connectingContour.Evaluate(relativeIndex - half) * ConnectingLengthScale;
				Vector2 connectingEdgeEdge = connectingContour.Evaluate(relativeIndex) * ConnectingLengthScale;
				Vector2 connectingEdgeEnd = connectingContour.Evaluate(relativeIndex + half) * ConnectingLengthScale;

				vertices[vertexCount++] = new PatchVertex(new Vector3(connectingEdgeStart, 0), gradientIndex);
				// Z is 1 on the main contour and 0 on the connecting one, so the two sides of the
				// band can be told apart.
				vertices[vertexCount++] = new PatchVertex(new Vector3(edge.Start, 1), gradientIndex);

				if (!edge.IsConvex)
				{
					vertices[vertexCount++] = new PatchVertex(new Vector3(connectingEdgeEdge, 0), gradientIndex);
					vertices[vertexCount++] = new PatchVertex(new Vector3(edge.Control, 1), gradientIndex);
				}

				vertices[vertexCount++] = new PatchVertex(new Vector3(connectingEdgeEnd, 0), gradientIndex);
				vertices[vertexCount++] = new PatchVertex(new Vector3(edge.End, 1), gradientIndex);
			}
			// Discard replaces the buffer's contents, and only the vertices written this pass are
			// uploaded.
			vertexBuffer.SetData(vertices, 0, vertexCount, SetDataOptions.Discard);
			this.vertexCount = vertexCount;
		}

		public ColorGradient[] Gradients
		{
			get { return gradients; }
		}

		public GradientIndex GetGradientIndex(Patch patch)
		{
			return new GradientIndex(0);
		}

		public PatchProperties[] ColorChangingProperties
		{
			get
			{
				return new PatchProperties[]
						   {};
			}
		}

		public float GetGradientOffset(Planet planet)
		{
			return 0f;
		}

		public float GradientHeight
		{
			get { return 0f; }
		}
	}
}
