using QuaviBex.Animation;

namespace Reus.View
{
	/// <summary>
	/// The animation service of the interface, which runs while the game is paused.
	/// </summary>
	public interface IUIAnimationServiceProvider
	{
		IAnimationService AnimationService { get; }
	}
}
