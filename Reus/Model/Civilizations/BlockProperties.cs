/*
 * Property keys for a civilization block: rank, decay and state.
 */
namespace Reus.Model.Civilizations
{
    public enum BlockProperties
    {
        Rank,
        StateOfDecay,
        State,
    }
}
