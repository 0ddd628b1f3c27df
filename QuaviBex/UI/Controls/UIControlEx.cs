/*
 * Extension methods that fade a control by animating its Opacity property through the
 * IAnimationService in the control's environment services, toward 1 to show and toward 0 to hide.
 * The short overloads default to a 0.1 duration and an ease-in-out HermiteEase.
 */
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;

namespace QuaviBex.UI.Controls
{
	public static class UIControlEx
	{
		public static void FadeIn(this UIControl control, float duration = 0.1f)
		{
			control.FadeIn(duration, new HermiteEase(EasingMode.EaseInOut));
		}

		public static AnimationController FadeIn(this UIControl control, float duration, IEasingFunction ease)
		{
			// The service is looked up on every call, so the control must already have an
			// Environment whose services provide it.
			IAnimationService animationService = control.Environment.Services.GetService<IAnimationService>();
			return animationService.StartAnimation(
				new SingleTargetAnimation(1, duration, ease),
				(IAnimatableProperty) control.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());
		}

		public static AnimationController FadeOut(this UIControl control, float duration = 0.1f)
		{
			return control.FadeOut(duration, new HermiteEase(EasingMode.EaseInOut));
		}

		public static AnimationController FadeOut(this UIControl control, float duration, IEasingFunction ease)
		{
			IAnimationService animationService = control.Environment.Services.GetService<IAnimationService>();
			return animationService.StartAnimation(
				new SingleTargetAnimation(0, duration, ease),
				(IAnimatableProperty) control.Properties.Get(UIControl.OpacityPropertyMeta),
				new SnapshotAndReplace());
		}

		public static void Fade(this UIControl control, bool show, float duration = 0.1f)
		{
			control.Fade(show, duration, new HermiteEase(EasingMode.EaseInOut));
		}

		public static void Fade(this UIControl control, bool show, float duration, IEasingFunction ease)
		{
			// An animation starts only when IsVisible differs from the requested state; otherwise
			// the call does nothing.
			if (show && !control.IsVisible)
			{
				control.FadeIn(duration, ease);
			}
			else if (!show && control.IsVisible)
			{
				control.FadeOut(duration, ease);
			}
		}
	}
}
