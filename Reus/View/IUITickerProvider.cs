using QuaviBex.Game2D;

namespace Reus.View
{
	/// <summary>
	/// The ticker of the interface, which runs while the game is paused.
	/// </summary>
	public interface IUITickerProvider
	{
		Ticker Ticker { get; }
	}
}
