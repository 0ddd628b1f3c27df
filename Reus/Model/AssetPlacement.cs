/*
 * Asset placement choices: back, front or DontCare.
 */
namespace Reus.Model
{
    public enum AssetPlacement
    {
        Back,
        Front,
        DontCare,
    }
}
