/*
 * The four game-wide stats: abundance, mechanics, valuables and flora.
 */
namespace Reus.Model
{
    public enum GameStatType
    {
        Abundance,
        Mechanics,
        Valuables,
        Flora,
    }
}
