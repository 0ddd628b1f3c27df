/*
 * Describes an unlockable entry tied to an achievement, a description and an inner
 * IActualUnlockable, with Unlock and Lock calls, a level, and save and restore of its state
 * through TokenDictionary.
 */
using Reus.IO;
using Microsoft.Xna.Framework;
using Reus.Settings.Model;

namespace Reus.Unlock
{
    public interface IUnlockable : QuaviBex.INamedObject
    {
        Reus.Unlock.Unlockables.IActualUnlockable ActualUnlockable { get; set; }

        Reus.Model.Achievements Achievement { get; set; }

        bool IsUnlocked { get; }

        bool Enabled { get; set; }

        Reus.Settings.View.UnlockDescription Description { get; set; }

        int Level { get; }

        TokenDictionary Serialize();

        void Deserialize(TokenDictionary root);

        void Unlock();

        void Lock();
    }
}
