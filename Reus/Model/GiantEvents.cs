/*
 * Giant event names; it holds one, for a created mountain.
 */
namespace Reus.Model
{
    public static class GiantEvents
    {
        public const string CreateMountain_Created = "CreateMountain_Created";
    }
}
