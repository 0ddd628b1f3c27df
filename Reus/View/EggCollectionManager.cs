/*
 * Keeps one EggRepresentation child for each egg in the planet's egg collection. OnLoad creates
 * representations for the eggs already present, marked as not just spawned, then follows
 * CollectionChanged. Added eggs get representations marked as just spawned, and removed eggs have
 * theirs taken out of Children. Enumeration and GetRepresentation look representations up among
 * the children by their model.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Reus.View.Common;
using Reus.Model;
using Reus.Model.Eggs;
using Reus.View.Giants;
using QuaviBex.Extensions;
using QuaviBex.Game;

namespace Reus.View
{
	class EggCollectionManager : GameObject, IEnumerable<EggRepresentation>
	{		
		Reus.Model.Eggs.EggCollection model;

		protected override void OnLoad()
		{
			base.OnLoad();

			var planet = Environment.Services.GetService<Planet>();
			model = planet.Eggs;
			
			model.Foreach(egg => CreateEgg(egg, false));

			model.CollectionChanged += OnModelChanged;
		}
		
		void OnModelChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null) {
				e.NewItems.OfType<Egg>().Foreach(egg => CreateEgg(egg, true));
			}

			if (e.OldItems != null) {
				e.OldItems.OfType<Egg>().Foreach(DestroyEgg);
			}
		}

		void DestroyEgg(Egg egg)
		{
			// First throws if no child represents the egg. Cast also requires every child to be an
			// EggRepresentation.
			Children.Remove(Children.Cast<EggRepresentation>().First(c => c.Model == egg));
		}

		void CreateEgg(Egg egg, bool justSpawned)
		{
			Children.Add(new EggRepresentation(egg, justSpawned));
		}

		public IItemRepresentation<IItem> GetRepresentation(Egg item)
		{
			// Throws if the egg has no representation. The cast goes through object to reach the
			// item-representation interface.
			return (IItemRepresentation<IItem>)(object)Children.First(g => ((EggRepresentation)g).Model == item);
		}

		#region IEnumerable implementation

		public IEnumerator<EggRepresentation> GetEnumerator()
		{
			return Children.OfType<EggRepresentation>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
