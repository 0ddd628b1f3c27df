/*
 * Selects an eye for stereo rendering; Center is 0, so it is the enum's default value.
 */
namespace QuaviBex.Graphics.Stereo
{
    public enum Eye
    {
        Left = -1,
        Center = 0,
        Right = 1
    }
}
