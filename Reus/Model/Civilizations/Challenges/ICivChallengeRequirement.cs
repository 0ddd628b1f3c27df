/*
 * A challenge requirement that checks a civilization and makes a handle for each challenge.
 */
namespace Reus.Model.Civilizations.Challenges
{
    public interface ICivChallengeRequirement
    {
        ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge);

        bool RequirementMet(Civilization civ);
    }
}
