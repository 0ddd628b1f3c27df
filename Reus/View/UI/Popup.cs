/*
 * A popup that fades in when shown on a screen, and fades out then destroys itself when closed.
 * Closing is one-way. Once HideAndClose runs, IsClosing stays true, the Closing event has fired
 * once, and later calls return early.
 */
namespace Reus.View.UI
{
	using System;

	using Microsoft.Xna.Framework;

	using QuaviBex.Animation;
	using QuaviBex.Animation.Easing;
	using QuaviBex.Game;
	using QuaviBex.UI;
	using QuaviBex.UI.Controls;

	public class Popup : UIControl
	{
		public event EventHandler Closing;

		public static readonly GamePropertyMetadata<bool> IsModalPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsModal", "Behavior", null, true);

		public bool IsModal
		{
			get
			{
				return GetValue(IsModalPropertyMeta);
			}

			set
			{
				SetValue(IsModalPropertyMeta, value);
			}
		}

		private bool isClosing;

		public bool IsClosing
		{
			get { return this.isClosing; }
			private set
			{
				if (this.isClosing == value)
				{
					return;
				}

				if (!value)
					throw new InvalidOperationException("Changing the closing status of a Popup from Closing to NotClosing is illegal.");

				this.isClosing = value;
				// Raising Closing from the setter makes it fire once, when the flag turns true and
				// before the fade starts.
				if (this.isClosing)
					this.OnClosing(EventArgs.Empty);
			}
		}

		public Popup()
		{
			this.Style = "Popup";
		}

		public void HideAndClose()
		{
			if (this.IsClosing)
			{
				return;
			}

			IsClosing = true;

			IAnimationService animationService = Environment.Services.GetService<IAnimationService>();

			// Opacity goes from 1 to 0 over 0.1 with quadratic easing. Holding the end value keeps
			// the popup invisible until Destroy runs on finish.
			var transparencyTimeline = new SingleFromToAnimation(1.0f, 0.0f, 0.1f, new QuadraticEase(EasingMode.InOut), EndBehavior.Hold) { TargetProperty = UIControl.OpacityPropertyMeta.Name };

			AnimationController controller = animationService.StartAnimation(transparencyTimeline, this);
			controller.AnimationFinished += (s, e) => this.Destroy();
		}

		public void Show(UIScreen screen)
		{
			// The popup joins the screen first, and the animation then drives its opacity from 0
			// to 1.
			screen.Children.Add(this);

			IAnimationService animationService = Environment.Services.GetService<IAnimationService>();

			var transparencyTimeline = new SingleFromToAnimation(0.0f, 1.0f, 0.1f, new QuadraticEase(EasingMode.InOut), EndBehavior.Hold) { TargetProperty = UIControl.OpacityPropertyMeta.Name };
			animationService.StartAnimation(transparencyTimeline, this);
		}

		public override bool HitTest(UIControl control, Vector2 position)
		{
			// A modal popup claims every hit test, blocking input to controls behind it. Otherwise
			// the normal bounds test applies.
			return this.IsModal || base.HitTest(control, position);
		}

		private void OnClosing(EventArgs e)
		{
			EventHandler handler = this.Closing;
			if (handler != null) handler(this, e);
		}
	}
}
