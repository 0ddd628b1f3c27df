/*
 * An effect applied to a civilization for a challenge.
 */
namespace Reus.Model.Civilizations.Challenges
{
    public interface ICivChallengeEffectDescription
	{
        void Apply(Civilization civm, CivChallenge challenge);
	}
}
