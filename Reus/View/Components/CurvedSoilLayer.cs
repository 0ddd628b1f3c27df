/*
 * Base for a soil layer bounded by a contour, drawn in two passes: a subclass fills the interior,
 * then one triangle per contour edge is drawn with the curve effect. Loading registers the layer
 * with the render manager and loads two swappable effects, whose parameters are fetched again
 * whenever their asset changes. Loading also creates the curve vertex buffer. Each Render first
 * rebuilds stale cached geometry, then draws interior and curves with the same camera, palette and
 * parallax values. Palette must be set before load, because OnLoad bakes its gradients into a
 * texture.
 */
using System;
using System.Linq;
using Reus.View.Common;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.View.Contours;
using QuaviBex;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using QuaviBex.UI;

namespace Reus.View.Components
{
	public abstract class CurvedSoilLayer: GameComponent2D, IRenderable2D
	{

		#region constructors

		/// <summary>
		/// Throws on a null contour. The Changed subscription keeps the curve vertices in step with
		/// later contour edits. Depth and stencil tests stay off unless a subclass sets its own
		/// device state.
		/// </summary>
		protected CurvedSoilLayer(SurfaceContour contour, int layer)
		{
			if (contour == null)
				throw new ArgumentNullException("contour");
			this.contour = contour;
			Layer = layer;

			// Eventhandlers
			contour.Changed += (s, e) => InvalidateCurveCache();

			// Defaults
			Visible = true;
			World = Matrix.Identity;
			Opacity = 1.0f;
			DepthStencilState = DepthStencilState.None;
		}

		#endregion

		#region internal fields
		//interface fields
		protected abstract void OnRenderInterior();
		#endregion 
		
		#region Interface

		/// <summary>
		/// Stored on the owner through the metadata below. When true, both passes use the wireframe
		/// rasterizer state, and it wins over Antialiasing when the curve technique is picked.
		/// </summary>
		public bool Wireframe
		{
			get { return Owner.GetValue(WireframePropertyMeta); }
			set { Owner.SetValue(WireframePropertyMeta, value); }
		}
		public static readonly GamePropertyMetadata<bool> WireframePropertyMeta =
			GamePropertyDatabase.CreateProperty("Wireframe", "Appearance", null, true);


		/// <summary>
		/// Forced to true in OnLoad. It only chooses between the CurveAA and CurveStandard
		/// techniques while Wireframe is off.
		/// </summary>
		public bool Antialiasing
		{
			get { return Owner.GetValue(AntialiasingPropertyMeta); }
			set { Owner.SetValue(AntialiasingPropertyMeta, value); }
		}
		public static readonly GamePropertyMetadata<bool> AntialiasingPropertyMeta =
			GamePropertyDatabase.CreateProperty("Antialiasing", "Appearance", null, true);


		/// <summary>
		/// Sent to both effects as RenderDepth, next to the camera parallax values.
		/// </summary>
		public float Depth { get; set; }
		/// <summary>
		/// Sent to both effects. Below 1 it also switches the interior pass from opaque to the
		/// premultiplied-alpha curve blend state.
		/// </summary>
		public float Opacity { get; set; }
		protected IPatchPalette Palette { get; set; }

		protected DepthStencilState DepthStencilState { get; set; }

		public SurfaceContour Contour
		{
			get { return contour; }
		}

		/// <summary>
		/// Object transform for both effects; it starts as identity.
		/// </summary>
		public Matrix World { get; set; }

		#endregion

	

		#region Private fields

		private readonly SurfaceContour contour;
		/// <summary>
		/// Cleared when the contour changes. Together with the next flag, it decides whether
		/// ValidateTriangleCaches rebuilds the curve vertices.
		/// </summary>
		private bool cachedDataValid;
		/// <summary>
		/// Cleared on a contour change and on a device reset, because a dynamic buffer loses its
		/// contents when the device resets.
		/// </summary>
		private bool curveVertexBufferHasData;

		/// <summary>
		/// Handle returned when the layer registers for rendering, used again to unregister it on
		/// unload.
		/// </summary>
		private uint renderEntry;

		/// <summary>
		/// Swappable asset handles. Their Changed events rebind the cached effects, parameters and
		/// techniques below.
		/// </summary>
		private AssetHandle<Effect> curveEffectHandle;
		private AssetHandle<Effect> surfaceEffectHandle;

		// Curve Effect 
		private Effect curveEffect;
		private Effect surfaceEffect;

		private EffectParameter curveProjection;
		private EffectParameter curveWorld;
		private EffectParameter curveView;
		private EffectParameter curveOpacity;

		private EffectParameter curveCount;
		private EffectParameter curveGradients;
		private EffectParameter curveGradientOffset;
		private EffectParameter curveGradientHeight;

		private EffectParameter curveCameraAngle;
		private EffectParameter curveZoom;
		private EffectParameter curveRenderDepth;
		private EffectParameter curveParallaxAmount;
		private EffectParameter curveParallaxOffset;

		// Surface Effect	
		private EffectParameter surfaceProjection;
		private EffectParameter surfaceWorld;
		private EffectParameter surfaceView;
		private EffectParameter surfaceOpacity;

		private EffectParameter surfaceCount;
		private EffectParameter surfaceGradients;
		private EffectParameter surfaceGradientOffset;
		private EffectParameter surfaceGradientHeight;

		private EffectParameter surfaceCameraAngle;
		private EffectParameter surfaceZoom;
		private EffectParameter surfaceRenderDepth;
		private EffectParameter surfaceParallaxAmount;
		private EffectParameter surfaceParallaxOffset;

		/// <summary>
		/// Picked per frame in RenderCurves; the surface effect always uses its first technique.
		/// </summary>
		private EffectTechnique curveTechniqueAA;
		private EffectTechnique curveTechniqueStandard;
		private EffectTechnique curveTechniqueWireframe;

		// Curve rendering data
		private DynamicVertexBuffer curveVertexBuffer;
		private BlendState curveBlendState;

		/// <summary>
		/// Set in OnLoad from the owner's services, so they are null until the layer has loaded.
		/// </summary>
		private Planet planet;
		private Texture2D paletteTexture;

		protected ICameraController cameraController;
		private RasterizerState wireFrameRasterizerState;
		private RasterizerState solidRasterizerState;
		#endregion

		#region Base

		/// <summary>
		/// Clears both curve flags so the next Render regenerates the curve vertices; it leaves any
		/// subclass cache alone.
		/// </summary>
		protected void InvalidateCurveCache()
		{
			cachedDataValid = false;
			curveVertexBufferHasData = false;
		}

		#region Implementation of GameObject2D interface

		/// <summary>
		/// LoadContent runs first, so the effects and the vertex buffer exist before the layer is
		/// registered for rendering.
		/// </summary>
		protected override void OnLoad()
		{
			LoadContent();
			renderEntry = RenderManager.RegisterRenderable(this);
			Antialiasing = true;


			planet = Owner.Environment.Services.GetService<Planet>();
			paletteTexture = ColorGradient.CreateTexture(GraphicsDevice, Palette.Gradients, 100, false, false);
			cameraController = Owner.Environment.Services.GetService<ICameraController>();

			wireFrameRasterizerState = new RasterizerState {CullMode = CullMode.None, FillMode = FillMode.WireFrame};
			solidRasterizerState = new RasterizerState { CullMode = CullMode.None, FillMode = FillMode.Solid };
		}

		/// <summary>
		/// Unregisters before disposing, so Render is no longer called on released resources.
		/// Detaching the effect handlers keeps a later asset swap from reconfiguring this layer.
		/// </summary>
		protected override void OnUnload()
		{

			RenderManager.RemoveRenderable(renderEntry);

			if (paletteTexture != null && !paletteTexture.IsDisposed)
			{
				paletteTexture.Dispose();
				paletteTexture = null;
			}

			if (curveVertexBuffer != null && !curveVertexBuffer.IsDisposed)
			{
				curveVertexBuffer.Dispose();
				curveVertexBuffer = null;
			}

			if (curveBlendState != null && !curveBlendState.IsDisposed)
			{
				curveBlendState.Dispose();
				curveBlendState = null;
			}

			if (wireFrameRasterizerState != null && !wireFrameRasterizerState.IsDisposed)
			{
				wireFrameRasterizerState.Dispose();
				wireFrameRasterizerState = null;
			}

			if (solidRasterizerState != null && !solidRasterizerState.IsDisposed)
			{
				solidRasterizerState.Dispose();
				solidRasterizerState = null;
			}

			surfaceEffectHandle.Changed -= ConfigureSurfaceEffect;
			curveEffectHandle.Changed -= ConfigureCurveEffect;
		}


		/// <summary>
		/// The curve buffer is sized from contour.Length at load time. The blend state adds source
		/// colour unscaled over destination colour times one minus source alpha, and replaces
		/// destination alpha with source alpha.
		/// </summary>
		protected virtual void LoadContent()
		{
			LoadEffects();

			// Curve
			// Setup dynamic buffers and other rendering related items
			curveVertexBuffer = new DynamicVertexBuffer(GraphicsDevice, typeof(CurveVertex), 3 * contour.Length, BufferUsage.WriteOnly);
			// The buffer above holds three vertices per contour edge, which matches what
			// GenerateCurveTriangles writes. A device reset clears the flag so the buffer is
			// filled again on the next render.
			curveVertexBuffer.GraphicsDevice.DeviceReset += (s, e) => curveVertexBufferHasData = false;

			// Create the blend state
			curveBlendState = new BlendState
			{
				AlphaDestinationBlend = Blend.Zero,
				AlphaSourceBlend = Blend.One,
				ColorDestinationBlend = Blend.InverseSourceAlpha,
				ColorSourceBlend = Blend.One
			};
		}

		/// <summary>
		/// Each handler is called once by hand right after subscribing, so parameters are bound at
		/// once instead of waiting for the first asset swap.
		/// </summary>
		protected virtual void LoadEffects()
		{
			// Curve Effect
			curveEffectHandle = Content.LoadSwapable<Effect>("Effects/Curve");
			curveEffectHandle.Changed += ConfigureCurveEffect;
			ConfigureCurveEffect(curveEffectHandle, EventArgs.Empty);

			// Surface Effect
			surfaceEffectHandle = Content.LoadSwapable<Effect>("Effects/Surface");
			surfaceEffectHandle.Changed += ConfigureSurfaceEffect;
			ConfigureSurfaceEffect(surfaceEffectHandle, EventArgs.Empty);
		}

		/// <summary>
		/// Runs on first load and on every swap of the effect asset. Parameter and technique
		/// references belong to one Effect instance, so all of them are taken again from the new
		/// asset.
		/// </summary>
		private void ConfigureCurveEffect(object sender, EventArgs eventArgs)
		{
			// Retrieve fields from effect file
			// WVP Matrices
			curveEffect = ((AssetHandle<Effect>)sender).Asset;
			curveProjection = curveEffect.Parameters["Projection"];
			curveWorld = curveEffect.Parameters["World"];
			curveView = curveEffect.Parameters["View"];
			curveOpacity = curveEffect.Parameters["Opacity"];

			// GradientMapping
			curveCount = curveEffect.Parameters["GradientCount"];
			curveGradients = curveEffect.Parameters["Gradient"];
			curveGradientOffset = curveEffect.Parameters["GradientOffset"];
			curveGradientHeight = curveEffect.Parameters["GradientHeight"];


			// Camera parallaxing
			curveCameraAngle = curveEffect.Parameters["CameraAngle"];
			curveZoom = curveEffect.Parameters["CameraZoom"];
			curveRenderDepth = curveEffect.Parameters["RenderDepth"];
			curveParallaxAmount = curveEffect.Parameters["ParallaxStrength"];
			curveParallaxOffset = curveEffect.Parameters["ParallaxOffset"];

			// Techniques
			curveTechniqueAA = curveEffect.Techniques["CurveAA"];
			curveTechniqueStandard = curveEffect.Techniques["CurveStandard"];
			curveTechniqueWireframe = curveEffect.Techniques["CurveWireframe"];
		}

		/// <summary>
		/// The same rebinding for the surface effect, which always runs its first technique.
		/// </summary>
		private void ConfigureSurfaceEffect(object sender, EventArgs eventArgs)
		{
			// Retrieve fields from effect file
			// WVP Matrices
			surfaceEffect = ((AssetHandle<Effect>)sender).Asset;
			surfaceProjection = surfaceEffect.Parameters["Projection"];
			surfaceWorld = surfaceEffect.Parameters["World"];
			surfaceView = surfaceEffect.Parameters["View"];
			surfaceOpacity = surfaceEffect.Parameters["Opacity"];

			// GradientMapping
			surfaceCount = surfaceEffect.Parameters["GradientCount"];
			surfaceGradients = surfaceEffect.Parameters["Gradient"];
			surfaceGradientOffset = surfaceEffect.Parameters["GradientOffset"];
			surfaceGradientHeight = surfaceEffect.Parameters["GradientHeight"];

			// Camera parallaxing
			surfaceCameraAngle = surfaceEffect.Parameters["CameraAngle"];
			surfaceZoom = surfaceEffect.Parameters["CameraZoom"];
			surfaceRenderDepth = surfaceEffect.Parameters["RenderDepth"];
			surfaceParallaxAmount = surfaceEffect.Parameters["ParallaxStrength"];
			surfaceParallaxOffset = surfaceEffect.Parameters["ParallaxOffset"];

			surfaceEffect.CurrentTechnique = surfaceEffect.Techniques[0];
		}

		#endregion

		#region Implementation of IRenderable2D interface
		/// <inheritdoc />
		public void Render(ISceneCamera2D camera)
		{
			// Validating first means a contour or patch change since the last frame already shows
			// in this one.
			ValidateTriangleCaches();
			OnRender(camera);
		}


		/// <summary>
		/// The interior is drawn before the curves, so the curve triangles along the contour land
		/// on top of the fill.
		/// </summary>
		protected virtual void OnRender(ISceneCamera2D camera)
		{
			RenderInterior(camera);
			RenderCurves(camera);
		}


		/// <summary>
		/// Subclasses extend this to rebuild their own geometry. Curve data is rebuilt when the
		/// contour changed or the buffer lost its contents.
		/// </summary>
		protected virtual void ValidateTriangleCaches()
		{
			// Validate the per curve triangle representation.
			if (!cachedDataValid || !curveVertexBufferHasData)
			{
				// Every curve vertex gets render depth 1.
				GenerateCurveTriangles(renderDepth: 1);
				cachedDataValid = true;
			}
		}

		// Draw the dynamic buffers using the curve effect and a linked shadegrad colour map
		private void RenderCurves(ISceneCamera2D camera)
		{
			// Obtain references for shorter lines
			GraphicsDevice graphicsDevice = GraphicsDevice;

			// Apply camera, object and depth transforms
			curveProjection.SetValue(camera.Projection);
			curveView.SetValue(camera.View);
			curveWorld.SetValue(World);
			curveOpacity.SetValue(Opacity);

			// Set palette sampler color gradients
			curveCount.SetValue(Palette.Gradients.Length);
			curveGradients.SetValue(paletteTexture);
			curveGradientOffset.SetValue(Palette.GetGradientOffset(planet));
			curveGradientHeight.SetValue(Palette.GradientHeight);

			// Give it its camera parallax settings
			curveCameraAngle.SetValue(cameraController.ParallaxParameters.CameraAngle);
			curveZoom.SetValue(cameraController.ParallaxParameters.CameraZoom);
			curveRenderDepth.SetValue(Depth);
			curveParallaxAmount.SetValue(cameraController.ParallaxSettings.Strength);
			curveParallaxOffset.SetValue(cameraController.ParallaxSettings.Offset);

			// Give it a stencilBits test?
			graphicsDevice.DepthStencilState = DepthStencilState;

			// Setup render states 
			graphicsDevice.RasterizerState = Wireframe ? wireFrameRasterizerState : solidRasterizerState;

			// Curves always blend with premultiplied alpha, while the interior only does so when
			// faded.
			graphicsDevice.BlendState = curveBlendState;

			// Apply antialiasing and the wireframe
			curveEffect.CurrentTechnique = Wireframe
				? curveTechniqueWireframe
				: Antialiasing ? curveTechniqueAA : curveTechniqueStandard;
			// The pass is applied before OnRenderCurves, so the subclass hook can still replace
			// device states such as depth-stencil before the draw call.
			curveEffect.CurrentTechnique.Passes[0].Apply();

			OnRenderCurves(camera);

			// Draw the vertices we rendered
			graphicsDevice.SetVertexBuffer(curveVertexBuffer);
			// Each contour edge gives one triangle from its start, control and end points. For
			// example, 12 edges give 36 vertices, and 36 / 3 gives 12 triangles.
			graphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, curveVertexBuffer.VertexCount / 3);
			graphicsDevice.SetVertexBuffer(null);
		}

		/// <summary>
		/// Empty by default. It runs after states and the effect pass are set and before the curve
		/// draw.
		/// </summary>
		protected virtual void OnRenderCurves(ISceneCamera2D camera)
		{

		}


		// Draw the vertexbuffer using the surface effect and a linked shadegrad colour map
		private void RenderInterior(ISceneCamera2D camera)
		{
			// Obtain references for shorter lines
			GraphicsDevice graphicsDevice = GraphicsDevice;

			// Apply camera, object and depth transforms

			surfaceProjection.SetValue(camera.Projection);
			surfaceView.SetValue(camera.View);
			surfaceWorld.SetValue(World);
			surfaceOpacity.SetValue(Opacity);

			// Set palette sampler color gradients
			surfaceCount.SetValue(Palette.Gradients.Length);
			surfaceGradients.SetValue(paletteTexture);
			surfaceGradientOffset.SetValue(Palette.GetGradientOffset(planet));
			surfaceGradientHeight.SetValue(Palette.GradientHeight);

			// Camera parallax settings
			surfaceCameraAngle.SetValue(cameraController.ParallaxParameters.CameraAngle);
			surfaceZoom.SetValue(cameraController.ParallaxParameters.CameraZoom);
			surfaceRenderDepth.SetValue(Depth);
			surfaceParallaxAmount.SetValue(cameraController.ParallaxSettings.Strength);
			surfaceParallaxOffset.SetValue(cameraController.ParallaxSettings.Offset);

			// Give it a stencil test?
			graphicsDevice.DepthStencilState = DepthStencilState;

			// Setup render states 
			graphicsDevice.RasterizerState = Wireframe ? wireFrameRasterizerState : solidRasterizerState;
			// The interior is opaque at full opacity and uses the curve blend state only while
			// fading.
			graphicsDevice.BlendState = Opacity < 1.0f ? curveBlendState : BlendState.Opaque;

			// Configure environment
			surfaceEffect.CurrentTechnique.Passes[0].Apply();
			// The subclass draws its own geometry with the surface effect pass already applied.
			OnRenderInterior();
		}
		#endregion

		public int Layer { get; set; }

		public int SubLayer { get; set; }

		/// <summary>
		/// Fixed at the origin with no rotation, so placement comes only from World.
		/// </summary>
		public Vector3 Position
		{
			get { return Vector3.Zero; }
		}

		public float Angle { get { return 0; } }

		public bool Visible { get; set; }

		#endregion


		#region Curve rendering


		#region Implementation of IRenderable2D

		/// <summary>
		/// Generates the triangles for the curves.
		/// Triangles for the curves are generated seperate from the interior because the ColorGradients of
		/// curves are independent from that of the interior of surfaces.
		/// </summary>
		private void GenerateCurveTriangles(float renderDepth)
		{


			// Triangle fans for convex turns
			int n = contour.Length * 3;
			// Edge i fills slots i*3, i*3+1 and i*3+2 with its start, control and end, so edge 2
			// uses 6, 7 and 8. All three share the edge's colour and convex flag.
			var curveVertices = new CurveVertex[n];
			for (int i = 0; i < contour.Length; i++)
			{
				SurfaceContourEdge edge = contour[i];
				GradientIndex colorGradientIndex = GetEdgeColor(edge);
				bool convex = edge.IsConvex;
				curveVertices[i*3] = new CurveVertex(edge.Start, renderDepth, colorGradientIndex, CurveVertex.Type.Start,
					convex);
				curveVertices[i*3 + 1] = new CurveVertex(edge.Control, renderDepth, colorGradientIndex,
					CurveVertex.Type.Control, convex);
				curveVertices[i*3 + 2] = new CurveVertex(edge.End, renderDepth, colorGradientIndex, CurveVertex.Type.End, convex);
			}
			// Set Data. Discard old set
			curveVertexBuffer.SetData(curveVertices, 0, curveVertices.Count(), SetDataOptions.Discard);
			// Discard hands the upload fresh buffer memory instead of waiting on data still in
			// use. The flag then marks the buffer as filled.
			curveVertexBufferHasData = true;
		}


		// Get the depth for every patch based on the surfaces ContourDepth
		protected GradientIndex GetEdgeColor(SurfaceContourEdge edge)
		{
			// Looks up the planet patch at the edge's Index and maps it to a palette gradient. It
			// needs planet, which OnLoad sets.
			return Palette.GetGradientIndex(planet.Surface[edge.Index]);
		}


		public bool InViewFrustrum { get; set; }

		/// <summary>
		/// Reports itself inside the view on every call, so this check never culls the layer.
		/// </summary>
		public void CullAndLod(ISceneCamera2D camera)
		{
			InViewFrustrum = true;
		}

		public void PreCull(ISceneCamera2D camera)
		{
		}

		public void PreRender(ISceneCamera2D camera)
		{
		}

		public event EventHandler BeforeRender;
		#endregion

		#endregion Curve rendering
	}
}
