/*
 * Fills the area inside a contour with patch-coloured triangles and writes stencil values in both
 * the interior and the curve pass. A patch triangulator builds the interior triangles, one patch
 * per contour edge. They are rebuilt after a device reset, or when any patch property the palette
 * lists as colour-changing fires. The interior pass writes a stencil value derived from the
 * stencil bit, and the curve pass writes the stencil bit alone.
 */
using System;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.View.Contours;
using QuaviBex.Graphics;

namespace Reus.View.Components
{
	public class Surface : CurvedSoilLayer
	{

		#region constructors

		/// <summary>
		/// Draws the planet contour at layer 1500 with stencil bit 1, using the humus underground
		/// contour as the connecting contour.
		/// </summary>
		public Surface(IPatchPalette palette, Model.Surface surface, PlanetContours contours): base(contours.Contour, 1500)
		{
			this.surface = surface;
			connectingContour = contours.Underground.Humus;
		    triangulator = new SurfacePatchTriangulator(surface);
			Palette = palette;
		    stencilBit = 1;
		}

		/// <summary>
		/// The third argument is the contour that is drawn; the fourth only reaches the
		/// triangulator as the connecting contour.
		/// </summary>
		public Surface(IPatchPalette palette, Model.Surface surface, SurfaceContour contours, SurfaceContour contour, int layer, int stencilBit) : base(contours, layer)
		{
			this.surface = surface;
			this.connectingContour = contour;
		    this.stencilBit = stencilBit;
            triangulator = new SurfacePatchTriangulator(surface);
			Palette = palette;
		}

		#endregion

		public Model.Surface ModelSurface { get { return surface; } }
		
		#region fields

		protected Model.Surface surface;
		private SurfaceContour connectingContour;

		/// <summary>
		/// Zero turns stencil off for the interior pass; the curve pass enables stencil either way.
		/// </summary>
		private readonly int stencilBit;

		private DynamicVertexBuffer vertexBuffer;
		private SurfacePatchTriangulator triangulator;

		private DepthStencilState depthStencilState;
		private DepthStencilState curveDepthStencilState;

		bool interiorTrianglesValid;

		private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			InvalidateAll();
		}

		private void InvalidateAll()
		{
			interiorTrianglesValid = false;
			InvalidateCurveCache();
		}
		#endregion

		#region Game2DComponent interface

		protected override void OnLoad()
		{
			base.OnLoad();

			// OnUnload drops the triangulator, so a reload builds a new one.
			if (triangulator == null)
				triangulator = new SurfacePatchTriangulator(surface);
			interiorTrianglesValid = false;

			// Reserves 30 patch vertices per contour edge, and the vertex buffer is sized to
			// match. Only VertexCount of them are uploaded and drawn.
			triangulator.Vertices = new PatchVertex[Contour.Length * 30];
			vertexBuffer = new DynamicVertexBuffer(GraphicsDevice, typeof(PatchVertex), triangulator.Vertices.Length, BufferUsage.WriteOnly);

			vertexBuffer.GraphicsDevice.DeviceReset += (s, e) => interiorTrianglesValid = false;

			// Invalidate the triangles when a patch changes its color
			foreach (Patch patch in surface)
			{
				// Each colour-changing property of each patch clears both caches, because edge
				// colours also feed the curve vertices.
				foreach (PatchProperties prop in Palette.ColorChangingProperties)
					patch.PropertyChanged[prop] += OnPatchChanged;
			}

			// Configure depth stencil
			depthStencilState = new DepthStencilState();
			depthStencilState.DepthBufferEnable = false;
			depthStencilState.DepthBufferWriteEnable = false;

			depthStencilState.StencilEnable = stencilBit > 0;
			depthStencilState.StencilFunction = CompareFunction.Always;
			depthStencilState.StencilPass = StencilOperation.Replace;
			// Shift binds tighter than OR. Stencil bit 1 gives 1 | (256 >> 1) = 129, and stencil
			// bit 2 gives 2 | 64 = 66.
			depthStencilState.StencilWriteMask = stencilBit | (2<<7) >> stencilBit;
			depthStencilState.ReferenceStencil = stencilBit | (2 << 7) >> stencilBit;

			curveDepthStencilState = new DepthStencilState();
			curveDepthStencilState.DepthBufferEnable = false;
			curveDepthStencilState.DepthBufferWriteEnable = false;

			curveDepthStencilState.StencilEnable = true;
			curveDepthStencilState.StencilFunction = CompareFunction.Always;
			curveDepthStencilState.StencilPass = StencilOperation.Replace;
			// Curves write only the stencil bit itself, for example value 1 under mask 1, leaving
			// other stencil bits as the interior pass left them.
			curveDepthStencilState.StencilWriteMask = stencilBit;
			curveDepthStencilState.ReferenceStencil = stencilBit;
		}

		protected override void OnUnload()
		{
			// The base unload runs first, unregistering rendering and releasing shared resources.
			// This class then releases its own buffer and states and detaches its patch handlers.
			base.OnUnload();
			triangulator = null;

			if (vertexBuffer != null && !vertexBuffer.IsDisposed)
			{
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}

			if (depthStencilState != null && !depthStencilState.IsDisposed)
			{
				depthStencilState.Dispose();
				depthStencilState = null;
			}

			if (curveDepthStencilState != null && !curveDepthStencilState.IsDisposed)
			{
				curveDepthStencilState.Dispose();
				curveDepthStencilState = null;
			}

			foreach (Patch patch in surface)
			{
				foreach (PatchProperties prop in Palette.ColorChangingProperties)
					patch.PropertyChanged[prop] -= OnPatchChanged;

				patch.Slots.AssetAdded -= (s, e) => InvalidateAll();
				patch.Slots.AssetRemoved -= (s, e) => InvalidateAll();
			}
		}

		protected override void OnRenderInterior()
		{
			// Render the vertices to the screen
			var graphicsDevice = GraphicsDevice;
			// Replaces the base's depth-stencil state from RenderInterior with this surface's
			// stencil-writing state.
			graphicsDevice.DepthStencilState = depthStencilState;
			graphicsDevice.SetVertexBuffer(vertexBuffer);
			// Draws VertexCount from the last rebuild, not the buffer's full capacity.
			graphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, triangulator.VertexCount / 3);
			graphicsDevice.SetVertexBuffer(null);
		}

		protected override void OnRenderCurves(ISceneCamera2D camera)
		{
			var graphicsDevice = GraphicsDevice;
			// Runs after the curve pass is applied and before the base draws, so the curves use
			// this stencil state.
			graphicsDevice.DepthStencilState = curveDepthStencilState;
		}

		#endregion


		/// <summary>
		/// Curve validation in the base runs first. The interior is rebuilt only after a patch
		/// change or device reset has cleared its flag.
		/// </summary>
		protected override void ValidateTriangleCaches()
		{
			// Validate the per curve triangle representation.
			base.ValidateTriangleCaches();

			if (!interiorTrianglesValid)
			{
				GenerateInteriorTriangles();
				interiorTrianglesValid = true;
			}
		}

		private void GenerateInteriorTriangles()
		{
			// Resetting the count starts each rebuild over; the count after the loop is what gets
			// uploaded and drawn.
			triangulator.VertexCount = 0;

			// Loop through all contour edges
			foreach (var contourEdge in Contour)
		    {
		        // Set before each patch, so its triangles use the same gradient as that edge's
		        // curve vertices.
		        triangulator.CurrentPatchGradientIndex = GetEdgeColor(contourEdge);
				triangulator.GeneratePatchTriangles(Palette, Contour, connectingContour, surface[contourEdge.Index]);
			}

			vertexBuffer.SetData(triangulator.Vertices, 0, triangulator.VertexCount, SetDataOptions.Discard);
		}
	}
}
