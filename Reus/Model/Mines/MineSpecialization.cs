/*
 * Mine specializations: chemicals or gems.
 */
namespace Reus.Model.Mines
{
    public enum MineSpecialization
    {
        Chemicals,
        Gems,
    }
}
