/*
 * Maps a model asset to its view object by handing it to the representation manager for its kind:
 * mines, flora or animal sources.
 */
using System;
using Reus.View.Common;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Mines;
using Reus.View.Nature;
using Reus.View.Nature.Animals;
using Reus.View.Nature.Mines;
using QuaviBex.Game;

namespace Reus.View
{
	internal class AssetRepresentationMap : IAssetRepresentationMap<Asset>
	{

		private readonly MineRepresentationManager mine;
		private readonly Flora flora;
		private readonly AnimalsRepresentation animals;

		public AssetRepresentationMap(MineRepresentationManager mine, Flora flora, AnimalsRepresentation animals)
		{
			this.mine = mine;
			this.flora = flora;
			this.animals = animals;
		}

		/// <summary>
		/// Type tests run in order (mine, then flora, then animal source), and the first match
		/// returns. An asset of any other type throws an ArgumentException instead of returning
		/// null.
		/// </summary>
		public GameObject GetRepresentationOf(Asset asset)
		{
			var mine = asset as MineAsset;
			if (mine != null)
				return this.mine.GetRepresentationOf(mine);

            var flora = asset as FloraAsset;
			if (flora != null)
				return this.flora.GetRepresentationOf(flora);

			var animal = asset as AnimalSourceAsset;
			if (animal != null)
				return animals.GetRepresentationOf(animal);


			throw new ArgumentException("Unknown asset type","asset");
		}
		
	}
}
