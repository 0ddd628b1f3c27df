/*
 * Bundles the parts that run one civilization as settable properties: the Civilization model, its
 * CivilizationPolicy, and its Foreman, Humanity, Growth and MentalStateController objects.
 */
using Reus.Controller.Civilizations.Policies;
using Reus.Model.Civilizations;

namespace Reus.Controller.Civilizations
{
    public class CivilizationControl
    {
        public Civilization Civilization { get; set; }
        public CivilizationPolicy Policy { get; set; }
        public Foreman Foreman { get; set; }
        public Humanity Humanity { get; set; }
        public Growth Growth { get; set; }
        public MentalStateController MentalStateController { get; set; }
    }
}
