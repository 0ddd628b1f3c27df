using Reus.Model.Civilizations.NameGeneration;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// Founds new settlements on the planet.
    /// </summary>
    public class Settlers
    {
        private readonly Planet planet;

        public Settlers(Planet planet)
        {
            this.planet = planet;
        }

        /// <summary>
        /// Founds a named settlement around the centre patch and adds it to the planet.
        /// </summary>
        public void SpawnCivilization(Patch center)
        {
            planet.Civilizations.Add(new Civilization(planet, center, 0f, NameGenerator.GetName(ModelSettings.Instance.CityNamesRuleset)));
        }
    }
}
