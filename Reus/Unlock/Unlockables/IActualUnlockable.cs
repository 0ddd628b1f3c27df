/*
 * Declares operations to unlock or lock data, build an Icon from a ContentManager, and supply
 * unlocked text.
 */
using Reus.View.Nature;
using Microsoft.Xna.Framework.Content;

namespace Reus.Unlock.Unlockables
{
    public interface IActualUnlockable : QuaviBex.INamedObject
    {
        void UnlockData();

        void LockData();

        Icon CreateIcon(ContentManager contentManager);

        string UnlockedText { get; }
    }
}
