/*
 * The two sides: left and right.
 */
namespace Reus.Model
{
    public enum LeftRight
    {
        Left,
        Right
    }
}
