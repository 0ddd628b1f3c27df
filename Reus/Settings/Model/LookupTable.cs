/*
 * Finds the index of the entry in effect at a given time, in a table whose entries are taken to be
 * sorted by Time; nothing here sorts them.
 */
using Microsoft.Xna.Framework.Content;
using Reus.IO;
using QuaviBex;

namespace Reus.Settings.Model
{
    public class LookupEntry<T>
    {
        public float Time { get; set; }
        public T Value { get; set; }
    }
    public class LookupTable<T>
    {
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Entry")]
        public LookupEntry<T>[] Entries { get; private set; }
        /// <summary>
        /// Scans from the start. With times 0, 2 and 5, time 3 gives 1, time 7 gives 2, and any
        /// time before the first entry gives 0.
        /// </summary>
        public int GetEntryFor(float time)
        {
            if (time < Entries[0].Time) return 0;
            for(int i = 0; i < Entries.Length - 1; i++)
                if (time >= Entries[i].Time && time < Entries[i + 1].Time)
                    return i;
            return Entries.Length - 1;
        }
        /// <summary>
        /// Steps from the earlier index last toward the given time. With times 0, 2 and 5, starting
        /// at 0 or at 2 both give 1 for time 3.
        /// </summary>
        public int GetEntryFor(float time, int last)
        {
            if (Entries[last].Time >= time)
            {
                for (; Entries[last].Time > time && last > 0; last--) ;
                return last;
            }
            while (Entries[last].Time <= time)
            {
                if (last + 1 >= Entries.Length) return last;
                last++;
            }
            return last - 1;
        }
    }
}
