/*
 * Lists the reactions a guy can show, including two numbered variants of amazement.
 */
namespace Reus.Settings.Model
{
    public enum GuyReaction
    {
        Surprised,
        Amaze_01, Amaze_02,
        Fearful,
        Panic,
        Happy,
    }
}
