/*
 * Lists the terrain kinds a patch can have, ending in a count member.
 */
namespace Reus.Settings.Model
{
    public enum PatchType
    {
        Wasteland,
        Forest,
        Grass,
        Swamp,
        Desert,
        Ocean,
        Mountain,

        /// <summary>
        /// Its value, 7, equals the number of types before it, so new types belong above it.
        /// </summary>
        NumPatchTypes,
    }
}
