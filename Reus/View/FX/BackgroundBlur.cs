/*
 * Uses three render-layer hooks. At the start of layer 0 it records the bound render target, keeps
 * two half-size targets matched to its size, and sends drawing to the first one, cleared to the
 * sky color. After layer 12 it blurs the first target into the second. After layer 22 it blurs the
 * second into the recorded full-size target. The later hooks use fields set by OnBeginRender, and
 * all three do nothing when no render target was bound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.View.Components;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.FX
{
	/// <summary>
	/// The purpose of this class is to render a blurred version of the 
	/// background of the planet onto a texture, and to prepare effects
	/// that will make use of this texture. It also prepares the original
	/// texture that is rendered into so that effects onto the screen can
	/// take place.
	/// </summary>
	internal class BackgroundBlur : GameComponent2D
	{
		#region Internal Class: LayerListener



		/// <summary>
		/// Adapts two optional delegates to ILayerListener; a null delegate makes that phase do
		/// nothing.
		/// </summary>
		private class LayerListener : ILayerListener
		{
			#region Fields

			private readonly Action<RenderManager2D> begin;
			private readonly Action<RenderManager2D> end;

			#endregion
			#region Constructors

			public LayerListener(Action<RenderManager2D> begin, Action<RenderManager2D> end)
			{
				this.begin = begin;
				this.end = end;
			}

			#endregion
			#region ILayerListener Members

			public void Begin(RenderManager2D renderManager)
			{
				if (this.begin != null)
					this.begin.Invoke(renderManager);
			}

			public void End(RenderManager2D renderManager)
			{
				if (this.end != null)
					this.end.Invoke(renderManager);
			}

			#endregion
		}

		#endregion
		#region Fields

		private readonly Sky sky;

		/// <summary>
		/// Recaptured each frame. An empty array means no render target is bound, and every handler
		/// then returns early.
		/// </summary>
		private RenderTargetBinding[] originalBindings;
		private RenderTarget2D originalTarget;
		private RenderTarget2D downscaledTarget;
		private RenderTarget2D downscaledTarget1;
		private Blur finalBlur;
		private Blur intermediateBlur;

		#endregion
		#region Constructors

		public BackgroundBlur(Sky sky)
		{
			this.sky = sky;
		}

		#endregion
		#region GameComponent2D Members

		protected override void OnLoad()
		{
			this.finalBlur = new Blur(this.GraphicsDevice, this.Content);
			this.intermediateBlur = new Blur(this.GraphicsDevice, this.Content);

			// Layer 0 uses its Begin phase, while layers 12 and 22 use their End phase, which
			// fixes the order begin → background blur → backdrop blur.
			this.RenderManager.AddLayerListener(0, new LayerListener(OnBeginRender, null));
			this.RenderManager.AddLayerListener(12, new LayerListener(null, OnAfterBackground));
			this.RenderManager.AddLayerListener(22, new LayerListener(null, OnAfterBackdrop));
			base.OnLoad();
		}

		#endregion
		#region Listeners
		#region OnBeginRender

		private void OnBeginRender(RenderManager2D renderManager)
		{
			GraphicsDevice g = renderManager.GraphicsDevice;
			this.originalBindings = g.GetRenderTargets();
			if (this.originalBindings.Length == 0)
				return;

			// Takes the first binding as the full-size target that the final blur writes into.
			this.originalTarget = (RenderTarget2D)this.originalBindings[0].RenderTarget;
			// Clears only depth and stencil, so the colour already in the target is kept.
			g.Clear(ClearOptions.DepthBuffer | ClearOptions.Stencil, Color.Transparent, 1f, 0);

			// Half size, for example 1920×1080 gives 960×540. A target is disposed and rebuilt
			// only when this size changes.
			int w = (int)(this.originalTarget.Width * 0.5f);
			int h = (int)(this.originalTarget.Height * 0.5f);

			if (this.downscaledTarget == null || this.downscaledTarget.Width != w || this.downscaledTarget.Height != h)
			{
				if (this.downscaledTarget != null) this.downscaledTarget.Dispose();
				this.downscaledTarget = new RenderTarget2D(g, w, h, false, this.originalTarget.Format, DepthFormat.None, g.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
			}
			
			// The second target uses the same half-size dimensions.
			w = (int)(this.originalTarget.Width * 0.5f);
			h = (int)(this.originalTarget.Height * 0.5f);

			if (this.downscaledTarget1 == null || this.downscaledTarget1.Width != w || this.downscaledTarget1.Height != h)
			{
				if (this.downscaledTarget1 != null) this.downscaledTarget1.Dispose();
				this.downscaledTarget1 = new RenderTarget2D(g, w, h, false, this.originalTarget.Format, DepthFormat.None, g.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
			}

			// Drawing now goes into the half-size target, which is filled with the sky's clear
			// colour, so the layers that follow are drawn there.
			g.SetRenderTarget(this.downscaledTarget);
			g.Clear(ClearOptions.Target, this.sky.GetClearColor(), 1f, 0);
		}

		#endregion
		#region OnAfterBackground, OnAfterBackdrop

		private void OnAfterBackground(RenderManager2D renderManager)
		{
			if (this.originalBindings.Length == 0)
				return;

			// submit everything currently in the batch so we can use a shader
			renderManager.SpriteBatch.Submit();
			
			// Blurs the first half-size target into the second, which is the input for the
			// backdrop pass.
			this.intermediateBlur.Apply(this.downscaledTarget, this.downscaledTarget1);
		}

		private void OnAfterBackdrop(RenderManager2D renderManager)
		{
			if (this.originalBindings.Length == 0)
				return;

			// submit everything currently in the batch and render
			renderManager.SpriteBatch.Submit();
			// The final blur writes the result back into the full-size target recorded at the
			// start.
			this.finalBlur.Apply(this.downscaledTarget1, this.originalTarget);
		}
		#endregion

		#endregion
	}
}
