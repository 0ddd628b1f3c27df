/*
 * Creates and removes representations for view items as the observable model collection changes
 * through ModelManager. Only the MuckBomb kind has a representation here. Any other kind throws
 * when it is added, and muck bombs fade out instead of taking the base removal path.
 */
using System.Collections.ObjectModel;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex;
using QuaviBex.Game;

namespace Reus.View
{
	class ViewItemManager : ModelManager<IViewItem, ViewItemRep>
	{
		public ViewItemManager(ObservableCollection<IViewItem> items)
			: base(items)
		{
		}

		protected override ViewItemRep CreateViewItem(IViewItem modelItem)
		{
			ViewItemRep representation = null;

			if (modelItem.Kind == ItemKind.MuckBomb)
				representation = new MuckBombRep((MuckBomb)modelItem);

			// Reached for every kind other than MuckBomb, so adding a new kind means adding a
			// branch above.
			if (representation == null)
				throw new System.NullReferenceException("Tried to represent unrecognized view item kind");

			return representation;
		}

		protected override void DestroyViewItem(ViewItemRep viewItem)
		{
			// A muck bomb representation only starts its fade-out here and does not pass through
			// base.DestroyViewItem.
			if(viewItem is MuckBombRep)
			{
				((MuckBombRep) viewItem).FadeOut();
			}
			else
			{
				base.DestroyViewItem(viewItem);
			}
		}
	}
}
