/*
 * Observable list of auras, built for one planet whose reference it keeps.
 */
namespace Reus.Model.Aura
{
    using System.Collections.ObjectModel;

    using Reus.Model.Giants;

    public class AuraCollection : ObservableCollection<Aura>
    {
        private Planet planet;

        public AuraCollection(Planet planet)
        {
            this.planet = planet;
        }
    }
}
