/*
 * Occlusion heights, ordered from Prop up to High.
 */
namespace Reus.Model.Civilizations
{
    public enum OcclusionHeight
    {
        Prop,
        Field,
        Outbuilding,
        Low,
        Medium,
        High
    }
}
