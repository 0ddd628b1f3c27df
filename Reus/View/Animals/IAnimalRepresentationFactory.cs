/*
 * Contract for building a game object that displays a given animal.
 */
using QuaviBex.Game;
using Reus.Model.Animals;
namespace Reus.View.Animals
{
	public interface IAnimalRepresentationFactory
	{
		GameObject CreateRepresentation(Animal animal);
	}
}
