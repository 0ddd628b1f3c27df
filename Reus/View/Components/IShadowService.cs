namespace Reus.View.Components
{
	/// <summary>
	/// Draws the shadows of the objects on the planet.
	/// </summary>
	public interface IShadowService
	{
		void Add(ShadowComponent shadow);

		void Remove(ShadowComponent shadow);
	}
}
