/*
 * Keyed, enumerable store of save entries that creates entries from stats and a serialized token,
 * looks them up, removes them and proposes a free name.
 */
using System.Collections.Generic;
using Reus.IO;

namespace Reus
{
    interface ISaveGameDatabase: IEnumerable<ISaveGameEntry>
    {
        ISaveGameEntry Create(string name, SaveGameStats stats, Token serializedGameToken);
        bool Contains(string key);
        ISaveGameEntry this[string key] { get; }
        bool Remove(ISaveGameEntry entry);
        string GetNextAvailableTitanSaveName();
    }
}
