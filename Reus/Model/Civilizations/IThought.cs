/*
 * A thought that has a type and is valid or not for a given civilization.
 */
namespace Reus.Model.Civilizations
{
	public interface IThought
	{
		bool IsValid(Civilization civilization);

		Thoughts.ThoughtType ThoughtType { get; }
	}
}
