using QuaviBex.Game;

namespace Reus.View.Common
{
	/// <summary>
	/// Finds the view object that shows a model asset.
	/// </summary>
	public interface IAssetRepresentationMap<in T>
	{
		GameObject GetRepresentationOf(T asset);
	}
}
