/*
 * An observable list of eggs that also keeps the planet it was created for.
 */
using System.Collections.ObjectModel;

namespace Reus.Model.Eggs
{
	public class EggCollection : ObservableCollection<Egg>
	{
		private readonly Planet planet;

		public Planet Planet { get { return planet; } }

		public EggCollection(Planet planet)
		{
			this.planet = planet;
		}
	}
}
