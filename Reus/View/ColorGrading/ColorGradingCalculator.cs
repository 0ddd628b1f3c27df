/*
 * Picks the color grading texture for the visible part of the planet. Update reads the patches
 * around the camera angle and eases a patch-type histogram toward their type shares. It also eases
 * a war value up when the camera is zoomed in close to a war and back down otherwise.
 * CreateTexture then blends up to five patch-type textures plus the war texture into a render
 * target in one shader pass, or uses a single texture when only one type is significant.
 * CreateTexture reads the state Update leaves, so it follows the camera only as often as Update
 * runs.
 */
namespace Reus.View.ColorGrading
{
	using System;
	using System.Linq;
	using Civilizations;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Model;
	using Model.Civilizations;
	using Model.Wars;
	using QuaviBex;
	using QuaviBex.Game2D;

	internal class ColorGradingCalculator : GameComponent2D
	{
		private const float MaxWarThreshold = 0.5f;

		private const int TotalPatches = 3;

		private readonly GraphicsDevice graphicsDevice;

		private ColorGradingPatches colorGradientPatches;

		private ContentManager contentManager;

		private Effect combineTextureEffect;

		private Reus.Model.Planet planet;

		private PatchHistogram CurrentHistogram;

		private RenderTarget2D textureTarget;

		private SpriteBatch spriteBatch;

		private EffectParameter weightVectorParam;

		/// <summary>
		/// Eased war strength, 0 when no war is close; GetWeightVector turns it into the war
		/// texture's share of the blend.
		/// </summary>
		private float warValue;

		public Texture2D ColorGradingTexture { get; set; }

		public CameraController CameraController { get; set; }

		public ColorGradingCalculator(GraphicsDevice device, CameraController controller, Reus.Model.Planet pl, ContentManager manager)
		{
			this.graphicsDevice = device;
			this.spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;
			this.CameraController = controller;
			this.colorGradientPatches = new ColorGradingPatches();
			this.CurrentHistogram = new PatchHistogram();
			this.contentManager = manager;
			this.planet = pl;
			// OnLoad is called here so the effect, its Weights parameter and the render target
			// exist before the first CreateTexture.
			this.OnLoad();
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			this.colorGradientPatches.LoadTextures(this.contentManager);
			this.combineTextureEffect = this.contentManager.Load<Effect>("Effects/TextureCombinator");
			this.weightVectorParam = this.combineTextureEffect.Parameters["Weights"];
			// The blend target takes the size of the first patch texture, so the grading textures
			// are expected to share it; DiscardContents is acceptable because each blend redraws
			// the whole target.
			this.textureTarget = new RenderTarget2D(
				this.graphicsDevice,
				this.colorGradientPatches.Textures[0].Width,
				this.colorGradientPatches.Textures[0].Height,
				false,
				SurfaceFormat.Color,
				DepthFormat.None,
				1,
				RenderTargetUsage.DiscardContents);
			this.ColorGradingTexture = this.colorGradientPatches.Default;
		}

		public void CalculatePatchInfluence(Patch[] inRange, GameTime time)
		{
			PatchHistogram histogram = new PatchHistogram();
			histogram.Initialize(inRange);
			histogram.Normalize();
			// The blend factor scales with frame time: a 16 ms frame gives 0.02 and a 33 ms frame
			// gives about 0.041, so the easing speed stays roughly the same across frame rates.
			float weighting = (time.ElapsedGameTime.Milliseconds / 16F) * 0.02F;
			// Each type's share moves that fraction toward the new share without overshooting;
			// renormalizing keeps the shares summing to 1, and sorting decides which types Subset
			// takes first.
			this.CurrentHistogram.AppendFD(histogram, weighting);
			this.CurrentHistogram.Normalize();
			this.CurrentHistogram.Sort();
		}

		public void Update(GameTime time)
		{
			// The camera angle is truncated to a patch index, and half the visible patch count,
			// rounded up, is passed to GetRange with it.
			int index = (int)this.CameraController.PatchPlanetAngle;
			Patch[] range = this.planet.Surface.GetRange(
				index, 
				(int)Math.Ceiling(this.CameraController.NumVisiblePatches / 2.0D)).ToArray();
			this.CalculatePatchInfluence(range, time);
			this.CalculateWarInfluence(range, time);
		}

		private void CalculateWarInfluence(Patch[] inRange, GameTime time)
		{
			const float MaxChange = 0.1f;

			// zoom falls as ZoomLevel rises, and wars tint the image only while it is below 0.85.
			float zoom = (float)Math.Sqrt(1 - this.CameraController.ZoomLevel);
			float cameraNormalizedPosition = (this.CameraController.PatchPlanetAngle) / this.planet.Surface.Count;
			float target = 0.0f;
			War currentWar = this.GetWar(cameraNormalizedPosition, inRange);

			if (currentWar != null && zoom < 0.85f)
			{
				// rangeWidth is half the visible span as a fraction of the surface, which is the
				// distance at which the tint fades out when fully zoomed in.
				float rangeWidth = (float)this.CameraController.NumVisiblePatches / this.planet.Surface.Count / 2;
				float warNormalizedPosition = currentWar.MilitaryUnits.First().Position.X;
				// normalizedRatio eases from 1 at zoom 0 to 0 at zoom 0.85 and caps the target.
				float normalizedRatio = MathHelper.SmoothStep(1.0f, 0, zoom / 0.85f);

				float dist = Math.Abs(cameraNormalizedPosition - warNormalizedPosition);
				// The surface wraps, so a gap of more than half the circumference is measured the
				// other way round: 0.9 becomes 0.1.
				if (dist > 0.5f)
				{
					dist = 1.0f - dist;
				}

				// Example: normalizedRatio 1, rangeWidth 0.1 and dist 0.05 give a target of 0.5;
				// any dist at or beyond rangeWidth times normalizedRatio gives 0.
				target = normalizedRatio - (Math.Min(dist / rangeWidth, normalizedRatio));
			}

			// At 16 ms per frame max is 0.05, so warValue closes 5% of the gap each frame; the Min
			// and Max clamps stop it passing the target when long frames push max above 1.
			float max = MaxChange * (time.ElapsedGameTime.Milliseconds / 32f);
			if (this.warValue < target)
			{
				this.warValue = Math.Min(this.warValue + (max * (target - this.warValue)), target);
			}
			else
			{
				this.warValue = Math.Max(this.warValue + (max * (target - this.warValue)), target);
			}
		}

		private War GetWar(float cameraNormalizedPosition, Patch[] inRange)
		{
			// Only wars with a unit on a visible patch count; of those, the war whose first unit's
			// X is closest to the camera position is returned.
			War[] wars =
				this.planet.Wars.Where(
					war => war.MilitaryUnits.Any(guy => inRange.Contains(guy.Patch))).ToArray();

			if(wars.Length == 0)
			{
				return null;
			}

			War result = wars.OrderBy(war => Math.Abs(cameraNormalizedPosition - war.MilitaryUnits.First().Position.X)).First();

			return result;
		}

		private void GetWeightVector(PatchHistogram patches, ref float[] weights)
		{
			// Dividing by 1 + warValue keeps the weights summing to 1 for a normalized histogram:
			// shares 0.6 and 0.4 with warValue 0.5 give 0.4, 0.267 and a war weight of 0.333.
			var divisionNum = 1 + this.warValue;
			for (int i = 0; i < patches.Length; i++)
			{
				weights[i] = patches[i].Val / divisionNum;
			}

			// The war weight goes in the slot right after the last patch, matching the texture
			// slot CreateTexture binds the war texture to.
			weights[patches.Length] = this.warValue / divisionNum;
		}

		public void CreateTexture()
		{
			if (this.CurrentHistogram == null)
			{
				this.ColorGradingTexture = this.colorGradientPatches.Default;
				return;
			}

			// Only draw patch types which are significant enough to be drawn
			PatchHistogram histogram = this.CurrentHistogram.Subset(5, pair => pair.Val > 0.001f);
			histogram.Normalize();

			if (histogram.Length > 1)
			{
				// The six slots hold up to five patch weights plus the war weight.
				float[] weights = new float[6];
				this.GetWeightVector(histogram, ref weights);
				this.weightVectorParam.SetValue(weights);

				// The current render targets are saved and restored after drawing, so the caller's
				// targets are left as they were.
				var targets = this.graphicsDevice.GetRenderTargets();
				// The technique is chosen by the number of patch layers, so the effect must have a
				// technique at index Length - 1 for each layer count that can occur.
				this.combineTextureEffect.CurrentTechnique = this.combineTextureEffect.Techniques[histogram.Length - 1];
				this.graphicsDevice.SetRenderTarget(this.textureTarget);
				// Immediate mode applies the effect at Begin, so the texture and sampler slots set
				// below stay bound for the draw.
				this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, this.combineTextureEffect);

				for (int i = 0; i < histogram.Length; i++)
				{
					this.graphicsDevice.Textures[i] = this.colorGradientPatches.TextureForPatch(histogram[i].Key);
					this.graphicsDevice.SamplerStates[i] = SamplerState.LinearClamp;
				}

				this.graphicsDevice.Textures[histogram.Length] = this.colorGradientPatches.War;
				this.graphicsDevice.SamplerStates[histogram.Length] = SamplerState.LinearClamp;

				// One full-size sprite of the first layer drives the pass, while the effect
				// samples the other bound slots using the Weights.
				this.spriteBatch.Draw((Texture2D)this.graphicsDevice.Textures[0], Vector2.Zero, Color.White);

				this.spriteBatch.End();
				this.ColorGradingTexture = this.textureTarget;
				this.graphicsDevice.SetRenderTargets(targets);
			}
			else
			{
				// With one or no significant type, the texture is taken from the top entry of the
				// full histogram, and no war tint is blended.
				this.ColorGradingTexture = this.colorGradientPatches.TextureForPatch(this.CurrentHistogram[0].Key);
			}
		}
	}
}
