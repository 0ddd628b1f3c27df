namespace Reus.View.Components
{
	/// <summary>
	/// The two layers of additive masks, which brighten the backdrop and background strips.
	/// </summary>
	public interface IAdditiveMaskService
	{
		AdditiveMaskLayer BackdropMasks { get; }

		AdditiveMaskLayer BackgroundMasks { get; }
	}
}
