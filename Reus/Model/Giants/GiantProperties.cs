/*
 * Keys for a giant's properties, from position and movement to health, stars, friendships, state
 * and unlocks.
 */
namespace Reus.Model.Giants
{
    public enum GiantProperties
    {
        Position,
        Patch,
        Direction,
        Velocity,
        Health,
        Stars,
        MaxHealth,
        AbilityPoints,
        Friendships,
        ActiveState,
        Unlocks,
        MigrationAsset,
        TargetPosition,
    }
}
