/*
 * Draws an underline beneath a set of patches as bands just inside the humus contour, with the
 * colour scaled by an animated opacity. Loading starts a fade up to full opacity; FadeOut fades to
 * zero and then destroys the owning object.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Animation.Transitions;
using Reus.Model;
using Reus.View.Components;

namespace Reus.View.Common.Underline
{
	/// <summary>
	/// A line under some patches, just below the surface strip, that fades in when it loads and
	/// destroys its owner once faded out.
	/// </summary>
	public abstract class UnderlineComponent : SurfaceBandComponent
	{
		private const float FadeTime = 0.25f;

		private float opacity;

		protected abstract IEnumerable<Patch> Patches { get; }

		protected abstract Color Color { get; }

		public override int Layer
		{
			get { return 1502; }
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			this.FadeTo(1f);
		}

		public void FadeOut()
		{
			// The owner is destroyed only after the fade-out animation reports that it has
			// finished.
			this.FadeTo(0f).AnimationFinished += (s, e) => Owner.Destroy();
		}

		private AnimationController FadeTo(float target)
		{
			return AnimationService.StartAnimation(new SingleTargetAnimation(target, FadeTime),
				new DelegateAnimationProperty<float>(() => this.opacity, v => this.opacity = v), new SnapshotAndReplace());
		}

		protected override void AddBands()
		{
			int count = Contours.Contour.Length;
			var humus = Contours.Underground.Humus;
			foreach (var patch in this.Patches.Where(p => p != null))
				AddBand(patch.Index / (float)count, (patch.Index + 1) / (float)count, humus, -6f, humus, -2f, this.Color * this.opacity);
		}
	}
}
