/*
 * Lists seven patch types, implicitly numbered from zero in the order shown.
 */
namespace Reus.Model.Requirements
{
    public enum PatchTypeOrdering
    {
        Wasteland,
        Forest,
        Grass,
        Swamp,
        Desert,
        Ocean,
        Mountain
    }
}
