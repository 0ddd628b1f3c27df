/*
 * Names four easing directions; the short aliases In, Out and InOut share the values of the first
 * three.
 */
namespace QuaviBex.Animation.Easing
{
    public enum EasingMode
    {
        EaseIn,
        EaseOut,
        EaseInOut,
        EaseOutIn,
        In = EaseIn,
        Out = EaseOut,
        InOut = EaseInOut
    }
}
