/*
 * View item kinds; MuckBomb is the only one.
 */
namespace Reus.Model
{
    public enum ItemKind
    { 
        MuckBomb,
    }
}
