/*
 * The ordered steps of forest creation, numbered from 1, so the default value 0 matches no step.
 */
namespace Reus.Model.Giants.States
{
    internal enum CreateForestPart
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
