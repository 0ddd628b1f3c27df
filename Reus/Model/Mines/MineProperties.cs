/*
 * Property key for a mine; InUse is the only one.
 */
namespace Reus.Model.Mines
{
    public enum MineProperties
    {
        InUse = 0,
    }
}
