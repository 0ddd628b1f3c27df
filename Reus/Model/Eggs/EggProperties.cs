/*
 * Property keys for an egg: its patch and its spawn time.
 */
namespace Reus.Model.Eggs
{
    public enum EggProperties
    {
        Patch,
        SpawnTime
    }
}
