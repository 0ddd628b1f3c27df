/*
 * The ordered steps of swamp creation, numbered from 1, so the default value 0 matches no step.
 */
namespace Reus.Model.Giants.States
{
    internal enum CreateSwampPart
    {
        InitiationAnimation = 1,
        InitiationAnimationWait,
        ChannelAnimation,
        Channel,
        StopAnimation,
        StopAnimationWait,
        Done
    }
}
