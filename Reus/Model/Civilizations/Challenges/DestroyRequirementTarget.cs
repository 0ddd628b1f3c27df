/*
 * Which target a destroy requirement picks: the closest, the strongest or the weakest.
 */
namespace Reus.Model.Civilizations.Challenges
{
    public enum DestroyRequirementTarget
    {
        Closest,
        Strongest,
        Weakest
    }
}
