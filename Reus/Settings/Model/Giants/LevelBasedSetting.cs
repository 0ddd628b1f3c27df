/*
 * Maps a numeric level to a value by picking the last entry whose Level is at or below it, with
 * the entries sorted by Level when they are loaded.
 */
using System;
using System.Linq;
using Reus.IO;
using Microsoft.Xna.Framework.Content;
using QuaviBex;

namespace Reus.Settings.Model.Giants
{
    public class LevelBasedSetting<T>
    {
        private Entry[] entries;
        [ContentSerializer(FlattenContent=true, CollectionItemName="Level")]
        private Entry[] Entries
        {
            get { return entries; }
            set
            {
                // An empty list is rejected here so the indexer can always read entries[0].
                if (value.Length == 0)
                    throw new Exception("A Level based setting must have at least one level.");
                entries = value.OrderBy(entry => entry.Level).ToArray();
            }
        }
        public T this[float index]
        {
            get
            {
                // Below the lowest level the first entry is returned. Example: with levels 1, 3
                // and 6, index 4 stops at 3, and index 0 gives the value of level 1.
                int i = 0;
                var next = entries[0];
                while (i + 1 < entries.Length && index >= entries[i + 1].Level)
                    next = entries[++i];
                return next.Value;
            }
        }
        public class Entry
        {
            public float Level;
            public T Value;
        }
    }
}
