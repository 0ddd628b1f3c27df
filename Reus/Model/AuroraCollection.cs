/*
 * Holds a planet's auroras and builds new ones, stamping each with the planet's current game time
 * as its spawn time.
 */
namespace Reus.Model
{
    using System.Collections.ObjectModel;

    using Reus.Model.Giants;
    using Reus.Model.Giants.Settings;

    public class AuroraCollection : ObservableCollection<Aurora>
    {
        private Planet planet;

        internal AuroraCollection(Planet planet)
        {
            this.planet = planet;
        }

        public void Create(Giant giant, Patch patch, AuroraAbilitySettings settings, AuroraAbilitySettingsLevel settingsLevel, bool right)
        {
            // Aurora.CheckCollision subtracts this spawn time from the game time to scale its
            // heal.
            Aurora a = new Aurora(giant, this.planet.GameTime, patch, settings, settingsLevel, right);
            this.Add(a);
        }
    }
}
