/*
 * Keeps a planet's boulders in an observable list that reports additions and removals.
 */
using System.Collections.ObjectModel;

namespace Reus.Model
{
    public class BoulderCollection : ObservableCollection<Boulder>
    {
        private readonly Planet planet;

        public BoulderCollection(Planet planet)
        {
            this.planet = planet;
        }
    }
}
