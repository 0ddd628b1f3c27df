/*
 * Finds the view representation that displays a given nature asset.
 */
using QuaviBex.Game;
using Reus.Model;

namespace Reus.View.Nature
{
	public interface IFloraMap
	{
		NatureAssetRepresentation GetRepresentationOf(NatureAsset asset);
	}
}
