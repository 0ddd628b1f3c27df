/*
 * Draws the ocean bands around a planet's contour as one triangle list, with the water shader. The
 * constructor marks the mesh dirty whenever any patch's elevation changes. Render then rebuilds
 * the vertex buffer from the planet's current oceans before drawing, so rebuilds are lazy and
 * happen at most once per frame. OnLoad caches the shader's parameter and technique handles,
 * fetches the camera controller and registers with the render manager. OnUnload reverses the
 * registration and the effect subscription. Render must not run before OnLoad, because it writes
 * through the cached effect parameters and reads the camera controller.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.View.Contours;
using Reus.View.Common;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using QuaviBex.Content;
using Reus.Model;

namespace Reus.View.Components
{
	public class Ocean : GameComponent2D, IRenderable2D
	{
		/// <summary>
		/// The value is stored on the owner through this metadata, with a default color, and
		/// WaterColor reads and writes it there.
		/// </summary>
		public static readonly GamePropertyMetadata<Color> WaterColorPropertyMeta = GamePropertyDatabase.CreateProperty<Color>(
			"WaterColor", "Appearance", null, new Color(0.3f, 0.47f, 0.81f));

		public Reus.Model.Surface Surface { get; set; }

		public PlanetContours PlanetContour { get; set; }

		public Color WaterColor
		{
			get { return Owner.GetValue<Color>(WaterColorPropertyMeta); }
			set { Owner.SetValue<Color>(WaterColorPropertyMeta, value); }
		}

		/// <summary>
		/// DevSpecific: render using wireframes
		/// </summary>
		public bool Wireframe
		{
			// Uses CurvedSoilLayer's metadata, so this reads and writes the same owner property
			// that the soil layer's metadata names.
			get { return Owner.GetValue<bool>(CurvedSoilLayer.WireframePropertyMeta); }
			set { Owner.SetValue<bool>(CurvedSoilLayer.WireframePropertyMeta, value); }
		}

		/// <summary>
		/// DevSpecific: render using antialising
		/// </summary>
		public bool Antialiasing
		{
			get { return Owner.GetValue<bool>(CurvedSoilLayer.AntialiasingPropertyMeta); }
			set { Owner.SetValue<bool>(CurvedSoilLayer.AntialiasingPropertyMeta, value); }
		}

		private const int PrimitiveCount = 20;
		private Effect waterEffect;
		private EffectParameter waterProjection;
		private EffectParameter waterWorld;
		private EffectParameter waterView;
		private EffectParameter waterTime;
		private EffectParameter waterColor;
		private EffectParameter waterSeaLevel;
		private EffectTechnique waterStandard;
		private EffectTechnique waterAA;
		private EffectTechnique waterWireframe;

		private EffectParameter curveCameraAngle;
		private EffectParameter curveZoom;
		private EffectParameter curveRenderDepth;

		private uint renderEntry;
		private VertexBuffer vertexBuffer;
		/// <summary>
		/// Starts true so the first Render builds the mesh. Elevation handlers set it again, and
		/// only a successful ConstructOceanPatches clears it.
		/// </summary>
		private bool dirty = true;
		private EffectParameter waterColorForeground;
		/// <summary>
		/// Written for each ocean during construction, so after a rebuild it holds the sea-surface
		/// radius of the last ocean processed. Render sends it to the shader as SeaLevel.
		/// </summary>
		private float SeaLevelPerOcean;
		protected ICameraController cameraController;

		private AssetHandle<Effect> waterEffectHandle;

		public Ocean(Reus.Model.Surface surface, PlanetContours planetContour)
		{
			this.Surface = surface;
			this.PlanetContour = planetContour;

			this.Visible = true;

			// Any elevation change on any patch invalidates the whole mesh. The lambdas capture
			// this component and are registered once per patch present at construction.
			foreach (var patch in Surface) {
				patch.PropertyChanged[PatchProperties.Elevation] += (s, e) => dirty = true;
			}
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			this.waterEffectHandle = this.Content.LoadSwapable<Effect>("Effects/Water");
			this.waterEffectHandle.Changed += this.ConfigureWaterEffect;
			// Invoked directly so the handles are cached before the first Render. It runs again
			// whenever the swappable asset raises Changed.
			this.ConfigureWaterEffect(this.waterEffectHandle, EventArgs.Empty);
		
			this.cameraController = this.Owner.Environment.Services.GetService<ICameraController>();

			this.renderEntry = RenderManager.RegisterRenderable(this);
		}

		/// <summary>
		/// Render writes through these cached parameter and technique handles, so they must be
		/// re-read from the handle's current asset after every swap. Otherwise they would point
		/// into the old effect.
		/// </summary>
		private void ConfigureWaterEffect(object sender, EventArgs eventArgs)
		{
			this.waterEffect = ((AssetHandle<Effect>)sender).Asset;
			this.waterProjection = this.waterEffect.Parameters["Projection"];
			this.waterWorld = this.waterEffect.Parameters["World"];
			this.waterView = this.waterEffect.Parameters["View"];
			this.waterTime = this.waterEffect.Parameters["Time"];
			this.waterColor = this.waterEffect.Parameters["WaterColor"];
			this.waterColorForeground = this.waterEffect.Parameters["WaterColorForeground"];
			this.waterSeaLevel = this.waterEffect.Parameters["SeaLevel"];
			this.waterStandard = this.waterEffect.Techniques["WaterSurface"];
			this.waterAA = this.waterEffect.Techniques["WaterSurfaceAA"];
			this.waterWireframe = this.waterEffect.Techniques["WaterSurfaceWireframe"];
			this.curveCameraAngle = this.waterEffect.Parameters["CameraAngle"];
			this.curveZoom = this.waterEffect.Parameters["CameraZoom"];
			this.curveRenderDepth = this.waterEffect.Parameters["RenderDepth"];
		}

		protected override void OnUnload()
		{
			// Undoes what OnLoad registered: the render entry and the effect-swap subscription.
			this.RenderManager.RemoveRenderable(this.renderEntry);

			this.waterEffectHandle.Changed -= this.ConfigureWaterEffect;

			base.OnUnload();
		}

		private void ConstructOceanPatches()
		{
			var oceans = Surface.Planet.GetAllOceans();

			// With no oceans the buffer is dropped and dirty stays true, so every Render calls
			// this again until an ocean exists. Render skips drawing while the buffer is null.
			if (oceans.Count == 0) {
				vertexBuffer = null;
				return;
			}

			// Each ocean gets OceanLength / 10 + 1 segments using integer division. For example,
			// lengths 25 and 4 give 3 + 1 = 4 segments, and 4 × 18 = 72 vertices.
			var roundedSum = oceans.Sum(oceanInfo => (oceanInfo.OceanLength / 10 + 1));

			// Each segment uses 18 vertices, which make six triangles.
			vertexBuffer = new VertexBuffer(GraphicsDevice, typeof(OceanVertex), roundedSum * 18, BufferUsage.None);
			var vertices = new OceanVertex[vertexBuffer.VertexCount];

			int n = 0;

			foreach (var oceanInfo in oceans) {
				Patch start = oceanInfo.Start;
				Patch end;
				// For a multi-patch ocean the span ends at the patch after End, so End itself is
				// fully covered. A single-patch ocean uses End directly.
				if (oceanInfo.Start != oceanInfo.End) {
					end = oceanInfo.End.Next;
				} else {
					end = oceanInfo.End;
				}

				// The contour is sampled at index / Surface.Count, a fraction in [0, 1) of the way
				// around the planet.
				Vector2 topStart = PlanetContour.Contour.Evaluate((float)start.Index / Surface.Count);
				Vector2 topEnd = PlanetContour.Contour.Evaluate((float)end.Index / Surface.Count);

				float angleTopStart = (float)Math.Atan2(topStart.Y, topStart.X);
				float angleTopEnd = (float)Math.Atan2(topEnd.Y, topEnd.X);

				Vector2 humusStart = PlanetContour.Underground.Humus.Evaluate((float)start.Index / Surface.Count);
				Vector2 humusEnd = PlanetContour.Underground.Humus.Evaluate((float)end.Index / Surface.Count);

				// An ocean that both starts and ends at index 0 is drawn as a full ring from angle
				// 0 to 2π. Its radii are taken from the planet's sea level and humus-at-sea height
				// instead of the sampled contour.
				if (oceanInfo.Start.Index == 0 && oceanInfo.End.Index == 0) {
					angleTopStart = 0.0f;
					angleTopEnd = MathHelper.TwoPi;
					topStart *= PlanetContour.ModelSurface.Planet.SeaLevel / topStart.Length();
					topEnd = topStart;

					humusStart *= PlanetContour.ModelSurface.Planet.HumusAtSeaHeight / humusStart.Length();
					humusEnd = humusStart;
				} else if (angleTopStart > angleTopEnd) {
					angleTopEnd += MathHelper.TwoPi;
				}

				float hrStart = humusStart.Length();
				float hrEnd = humusEnd.Length();
				
				int oceanLengthRounded = (oceanInfo.OceanLength / 10 + 1);

				// The top radius at the ocean's start.
				SeaLevelPerOcean = topStart.Length();

				for (int i = 0; i < oceanLengthRounded; i++) {

					// Angles and radii are interpolated linearly across segments. For segment i of
					// 4, the segment covers the fractions i/4 to (i+1)/4 of the span.
					float angleStart = MathHelper.Lerp(angleTopStart, angleTopEnd, (float)i / oceanLengthRounded);
					float angleEnd = MathHelper.Lerp(angleTopStart, angleTopEnd, (float)(i + 1) /
					                                 oceanLengthRounded);
					float totalRadiusStart = MathHelper.Lerp(topStart.Length(), topEnd.Length(),
					                                         (float)i / oceanLengthRounded);
					float totalRadiusEnd = MathHelper.Lerp(topStart.Length(), topEnd.Length(),
					                                       (float)(i + 1) / oceanLengthRounded);
					float humusRadiusStart = MathHelper.Lerp(hrStart, hrEnd, (float)i / oceanLengthRounded);
					float humusRadiusEnd = MathHelper.Lerp(hrStart, hrEnd, (float)(i + 1) / oceanLengthRounded);

					// Points on the sea surface at the segment's two edge angles, each at its
					// interpolated surface radius.
					Vector3 ocean1 = new Vector3((float)Math.Cos(angleStart), (float)Math.Sin(angleStart), 0.0f) *
					                 totalRadiusStart;
					Vector3 ocean2 = new Vector3((float)Math.Cos(angleEnd), (float)Math.Sin(angleEnd), 0.0f) *
					                 totalRadiusEnd;

					// The ratio of humus radius to surface radius. Scaling a surface point by it
					// moves the point down to the humus line; for example, 80 / 100 = 0.8. The
					// segment's 18 vertices form three bands of two triangles each, with colors
					// Blue, Red and Green. The bands run from the surface out to 1.3 times the
					// radius, from the humus line up to the surface, and from 0.72 times the
					// radius up to the humus line.
					float deepOceenHStart = humusRadiusStart / totalRadiusStart;
					float deepOceenHEnd = humusRadiusEnd / totalRadiusEnd;

					// Border of ocean start
					vertices[n * 18 + 0] = new OceanVertex(ocean1, Color.Blue, 1.0f, humusRadiusStart, 1.5f);
					vertices[n * 18 + 1] = new OceanVertex(ocean1 * 1.3f, Color.Blue, 1.0f, humusRadiusStart, 1.0f);
					vertices[n * 18 + 2] = new OceanVertex(ocean2 * 1.3f, Color.Blue, 1.0f, humusRadiusEnd, 1.0f);
					// Border ocean end
					vertices[n * 18 + 3] = new OceanVertex(ocean1, Color.Blue, 1.0f, humusRadiusStart, 1.5f);
					vertices[n * 18 + 4] = new OceanVertex(ocean2, Color.Blue, 1.0f, humusRadiusEnd, 1.5f);
					vertices[n * 18 + 5] = new OceanVertex(ocean2 * 1.3f, Color.Blue, 1.0f, humusRadiusEnd, 1.0f);

					//Side
					vertices[n * 18 + 6] = new OceanVertex(ocean1 * deepOceenHStart, Color.Red, 0.0f, humusRadiusStart, 1.0f);
					vertices[n * 18 + 7] = new OceanVertex(ocean1, Color.Red, 1.0f, humusRadiusStart, 1.0f);
					vertices[n * 18 + 8] = new OceanVertex(ocean2, Color.Red, 1.0f, humusRadiusEnd, 1.0f);
					//Side
					vertices[n * 18 + 9] = new OceanVertex(ocean1 * deepOceenHStart, Color.Red, 0.0f, humusRadiusStart, 1.0f);
					vertices[n * 18 + 10] = new OceanVertex(ocean2 * deepOceenHEnd, Color.Red, 0.0f, humusRadiusEnd, 1.0f);
					vertices[n * 18 + 11] = new OceanVertex(ocean2, Color.Red, 1.0f, humusRadiusEnd, 1.0f);

					//Bottom
					vertices[n * 18 + 12] = new OceanVertex(ocean1 * 0.72f, Color.Green, 0.0f, humusRadiusStart, 1.0f);
					vertices[n * 18 + 13] = new OceanVertex(ocean1 * deepOceenHStart, Color.Green, 0.0f, humusRadiusStart, 1.0f);
					vertices[n * 18 + 14] = new OceanVertex(ocean2 * deepOceenHEnd, Color.Green, 0.0f, humusRadiusEnd, 1.0f);

					//Bottom2
					vertices[n * 18 + 15] = new OceanVertex(ocean1 * 0.72f, Color.Green, 0.0f, humusRadiusStart, 1.0f);
					vertices[n * 18 + 16] = new OceanVertex(ocean2 * 0.72f, Color.Green, 0.0f, humusRadiusEnd, 1.0f);
					vertices[n * 18 + 17] = new OceanVertex(ocean2 * deepOceenHEnd, Color.Green, 0.0f, humusRadiusEnd, 1.0f);

					// n counts segments across all oceans, so each ocean's segments follow the
					// previous ocean's in the buffer.
					n++;
				}
			}

			// Uploads the whole array, then clears the flag so later frames reuse the buffer until
			// an elevation changes.
			vertexBuffer.SetData(vertices);
			dirty = false;
		}
		
		public void Render(ISceneCamera2D camera)
		{
			Wireframe = false;

			// Rebuilds before any shader parameter is set, so SeaLevelPerOcean is current for this
			// frame.
			if (dirty) {
				ConstructOceanPatches();
			}

			OnBeforeRender(EventArgs.Empty);

			GraphicsDevice device = GraphicsDevice;

			waterProjection.SetValue(camera.Projection);
			waterView.SetValue(camera.View);
			waterWorld.SetValue(Matrix.Identity);
			// Total elapsed game time in seconds.
			waterTime.SetValue((float)this.Ticker.CurrentGameTime.TotalGameTime.TotalSeconds);

			waterColor.SetValue(GameColor.Ocean.OceanTop.ToVector4());
			waterColorForeground.SetValue(GameColor.Ocean.OceanSide.ToVector4());
			waterSeaLevel.SetValue(SeaLevelPerOcean);
			curveCameraAngle.SetValue(cameraController.PlanetAngle);
			// Maps camera zoom through (1 - zoom × 0.5)^10. Zoom 0 gives 1, and zoom 1 gives
			// 0.5^10 ≈ 0.00098.
			curveZoom.SetValue((float)Math.Pow(1.0f - cameraController.Zoom * 0.5f, 10));
			curveRenderDepth.SetValue(0.0f);
			// Depth testing is off and culling is disabled, so the triangles are drawn whatever
			// their winding, and overlap is decided by draw order.
			device.DepthStencilState = DepthStencilState.None;
			device.RasterizerState = new RasterizerState {CullMode = CullMode.None, FillMode = Wireframe ? FillMode.WireFrame : FillMode.Solid};
			device.BlendState = BlendState.NonPremultiplied;
			// Wireframe takes precedence over Antialiasing. With neither set, the standard
			// technique is used.
			waterEffect.CurrentTechnique = Wireframe ? waterWireframe : Antialiasing ? waterAA : waterStandard;
			waterEffect.CurrentTechnique.Passes[0].Apply();
			device.SetVertexBuffer(vertexBuffer);
			// Three vertices per triangle, so 72 vertices draw 24 triangles.
			if (vertexBuffer != null && vertexBuffer.VertexCount > 0) {
				device.DrawPrimitives(PrimitiveType.TriangleList, 0, vertexBuffer.VertexCount / 3);
			}
		}
		#region IRenderable2D implementation
		public int Layer { get { return UnitViewLayer.Ocean; } }

		public int SubLayer { get; set; }

		public Vector3 Position { get { return Vector3.Zero; } }

		public float Angle { get { return 0.0f; } }

		public bool Visible { get; set; }

		public event EventHandler BeforeRender;

		public bool InViewFrustrum { get; set; }

		/// <summary>
		/// Never culled: the ring surrounds the planet, so it is always marked as in view.
		/// </summary>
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
		#endregion

		protected void OnBeforeRender(EventArgs e)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			var handler = this.BeforeRender;

			if (handler != null)
				handler.Invoke(this, e);
		}
	}
}
