/*
 * Defines three loop behaviors and six aliases for them, so Loop, Repeat and Cycle all have the
 * value 1.
 */
namespace QuaviBex.Animation
{
    public enum LoopBehavior
    {
        Constant,
        Cycle,
        Oscillate,
        Loop = Cycle,
        Repeat = Cycle,
        OneShot = Constant,
        PingPong = Oscillate,
        Swing = Oscillate,
        PlayBackward = Oscillate,
    }
}
