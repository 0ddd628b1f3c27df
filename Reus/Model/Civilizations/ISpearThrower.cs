/*
 * Something that holds a spear-throwing element.
 */
namespace Reus.Model.Civilizations
{
	public interface ISpearThrower
	{
		SpearThrowingElement Spears { get; }
	}
}
