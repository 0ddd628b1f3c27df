/*
 * Shows a civilization's greed level as a styled indicator whose visual state is the current
 * GreedState name. OnLoad fetches the animation service and applies the current state, and after
 * that the State setter reapplies the state on each change. Only Evil starts an animation, a
 * ping-pong looped opacity pulse with a quadratic ease. The other states stop a running pulse.
 */
using QuaviBex.Graphics;
using QuaviBex.Animation;
using Reus.Model.Civilizations;
using QuaviBex.Animation.Easing;
using QuaviBex.UI.Controls;
using QuaviBex.UI;

namespace Reus.View.UI.Detail.Civilizations
{
	internal class GreedIndicatorControl : UIControl
	{
		#region Fields
		private GreedState state;

		private IAnimationService animationService;
		private AnimationController? animationController;
		#endregion

		#region Constructor
		public GreedIndicatorControl() : base()
		{
			Style = "GreedIndicatorColor";
		}
		#endregion

		/// <summary>
		/// Returns "Neutral", "Warning" or "Evil", so the style can choose visuals for each state.
		/// </summary>
		public override string VisualState => state.ToString();

		#region Methods
		protected override void OnLoad()
		{
			base.OnLoad();
			this.animationService = Environment.Services.GetService<IAnimationService>();
			this.StartAnimation(state);
		}

		internal enum GreedState
		{
			Neutral, Warning, Evil
		}

		public GreedState State
		{
			get
			{
				return this.state;
			}
			set
			{
				if (this.state != value)
				{
					this.state = value;
					// Before OnLoad the service is null, so the new state is only stored and
					// OnLoad applies it later.
					if (this.animationService != null)
					{
						this.StartAnimation(this.state);
					}
				}
			}
		}

		private void StartAnimation(GreedState state)
		{
			AnimationController? animationController = null;

			switch(state)
			{
				case GreedState.Evil:
					animationController =
						this.animationService.StartAnimation(
							new AnimationClip<float>(
								new SingleFromToAnimation(0.3f, 1f, 0.3f, 
									new QuadraticEase(), EndBehavior.Hold),
								LoopBehavior.PingPong),
							this.Properties.Get<float>(OpacityPropertyMeta),
							null);
					break;
			}

			// A null result means the state has no animation, so a previously started opacity
			// animation is stopped.
			if (animationController.HasValue)
			{
				this.animationController = animationController;
			}
			else
			{
				if (this.animationController.HasValue)
				{
					this.animationService.StopAnimation(this.Properties.Get<float>(OpacityPropertyMeta));
				}
			}
		}
		#endregion
	}
}
