/*
 * Observable list of hiders. Picking one up removes it and raises the collection-changed
 * notification for any observers.
 */
using System.Collections.ObjectModel;

namespace Reus.Model.Civilizations
{
    public class HiderCollection : ObservableCollection<Hider>
    {
        private readonly Planet planet;

        public HiderCollection(Planet planet)
        {
            this.planet = planet;
        }

        public void PickUpHider(Hider hider)
        {
            this.Remove(hider);
        }
    }
}
