/*
 * The two kinds of animal: exotic or domestic.
 */
namespace Reus.Model.Animals
{
    public enum AnimalType
    {
        Exotic,
        Domestic,
    }
}
