/*
 * Enumerates three event kinds, each pinned to an explicit integer value.
 */
namespace BelreTra.SkeletalAnimation.Content.Pipeline
{
    enum EventType
    {
        Named = 0,
        SpawnEffect = 1,
        Sound = 2,
    }
}
