/*
 * Provides a button whose hover highlight is an animated opacity value that the style can read
 * through HoverOpacity. Entering the mouse starts a ping-pong looping clip built from the values
 * 1.0, 0.7 and 0.5. Leaving the mouse animates the value toward 0. Both calls use the animation
 * service that OnLoad fetches, so the button must be loaded before it gets mouse events.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.Animation.Transitions;
using QuaviBex.Extensions;

namespace Reus.View.UI.Controls {
	class FancyButton : Button {
		protected readonly AnimationProperty<float> hoverOpacity;
		private IAnimationService animationService;

		/// <summary>
		/// Disabled takes precedence over pressed. There is no hover state here, because hover
		/// shows through HoverOpacity.
		/// </summary>
		public override string VisualState {
			get {
				if (!this.ActualIsEnabled) {
					return "Disabled";
				} else if (IsLeftDown) {
					return "Pressed";
				}

				return "Default";
			}
		}

		public bool IsActive {
			get;
			set;
		}

		public float HoverOpacity {
			get {
				return this.hoverOpacity.AnimationValue;
			}
		}

		public FancyButton() {
			this.Style = "FancyButton";
			this.hoverOpacity = new AnimationProperty<float>(0.0f);
		}

		protected override void OnLoad() {
			base.OnLoad();
			this.animationService = Environment.Services.GetService<IAnimationService>();
		}

		protected override void OnMouseEntered() {
			base.OnMouseEntered();

			animationService.StartAnimation(
				new AnimationClip<float>(new SingleFromToAnimation(1.0f, 0.7f, 0.5f, new HermiteEase(EasingMode.InOut))
					, LoopBehavior.PingPong),
				hoverOpacity,
				new ReplaceTransition(TimeSpan.FromSeconds(0.128)));
		}

		protected override void OnMouseLeft() {
			// The fade-out starts before the base handler runs. The snapshot transition lets it
			// continue from the current looping value instead of jumping.
			animationService.StartAnimation(
				new SingleTargetAnimation(0.0f, 0.20f, new HermiteEase(EasingMode.InOut)),
				hoverOpacity,
				new SnapshotAndReplace());
			base.OnMouseLeft();
		}
	}
}
