/*
 * Civilization values a challenge can refer to: resources in use, greed per resource, danger, awe
 * and flora.
 */
namespace Reus.Model.Civilizations.Challenges
{
    public enum CivilizationVariable
    {
        FoodInUse,
        WealthInUse,
        TechnologyInUse,
        FoodGreed,
        WealthGreed,
        TechGreed,
        Greed,
        Danger,
        Awe,
        Flora,
    }
}
