namespace Reus.View.Nature
{
	/// <summary>
	/// A component of a representation that tells which icon shows the represented object.
	/// </summary>
	public interface IIconFactory
	{
		Icon GenerateIcon();
	}
}
