/*
 * A stack of WarUI controls, one per war in the collection. Controls for existing wars are created
 * in the constructor, and later ones are added or removed as the collection raises WarAdded and
 * WarRemoved. The dictionary maps each war to its control so that removal can find it.
 */
using System.Collections.Generic;

using Reus.View.Common;

using Reus.Actions;
using Reus.Model.Civilizations;
using Reus.Model.Wars;
using Reus.Settings.Model;

using QuaviBex.Game;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global
{
	internal class WarCollectionUI : StackPanel, IRepresentation<WarCollection>
	{
		private readonly WarCollection model;

		private readonly Dictionary<War, WarUI> war2UI = new Dictionary<War, WarUI>();

		public WarCollectionUI(WarCollection wars, UserActionPump actionPump)
		{
			model = wars;

			foreach(var war in wars)
			{
				AddWar(war);
			}

			wars.WarAdded += OnWarAdded;
			wars.WarRemoved += OnWarRemoved;
		}

		private void OnWarAdded(object sender, WarEventArgs e)
		{
			AddWar(e.War);
		}
		
		private void AddWar(War war)
		{
			var ui = new WarUI(war);
			// Dictionary.Add throws ArgumentException for a war that already has a control.
			war2UI.Add(war, ui);
			VisualChildren.Add(ui);
		}

		private void OnWarRemoved(object sender, WarEventArgs e)
		{
			// The indexer throws KeyNotFoundException for a war that has no control.
			var ui = war2UI[e.War];
			war2UI.Remove(e.War);
			VisualChildren.Remove(ui);
		}

		public WarCollection Model
		{
			get { return model; }
		}
	}
}
