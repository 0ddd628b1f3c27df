/*
 * Thought kinds: happy or evil for each resource, plus giant hunt and war.
 */
namespace Reus.Model.Civilizations.Thoughts
{
	public enum ThoughtType
	{
		FoodEvil,
        FoodHappy,
        GiantHunt,
        TechEvil,
        TechHappy,
        War,
        WealthEvil,
        WealthHappy
	}
}
