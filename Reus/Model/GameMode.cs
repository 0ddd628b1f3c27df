/*
 * Game modes: freeplay, era or tutorial.
 */
namespace Reus.Model
{
    public enum GameMode
    {
        Freeplay,
        Era,
        Tutorial,
    }
}
