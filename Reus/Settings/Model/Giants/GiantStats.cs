/*
 * Stores one value per giant statistic and turns a level-based setting into a value for a
 * particular giant. GiantStats<T> keeps a fixed six-slot array indexed by the numeric value of
 * GiantStatistic. GiantStatValue<T> takes a statistic and caches a getter that reads that
 * statistic from a GiantStats<int>. Its indexer passes the giant's integer stat to
 * LevelBasedSetting<T> to pick the matching level's value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Reus.IO;
using QuaviBex;
using System.Collections;

namespace Reus.Settings.Model.Giants
{
    public enum GiantStatistic
    {
        Vigorous,
        Tranquil,
        Passionate,
        Industrious,
        Profound,
        Disciplined,
    }
    public class GiantStats<T> : IEnumerable<T>
    {
        /// <summary>
        /// The slots follow the enum order, from Vigorous at 0 to Disciplined at 5, so reordering
        /// GiantStatistic changes which slot each property and indexer reads.
        /// </summary>
        private readonly T[] stats = new T[6];
        public T Vigorous { get { return stats[0]; } set { stats[0] = value; } }
        public T Tranquil { get { return stats[1]; } set { stats[1] = value; } }
        public T Passionate { get { return stats[2]; } set { stats[2] = value; } }
        public T Industrious { get { return stats[3]; } set { stats[3] = value; } }
        public T Profound { get { return stats[4]; } set { stats[4] = value; } }
        public T Disciplined { get { return stats[5]; } set { stats[5] = value; } }
        public T GetGiantStat(GiantStatistic name)
        {
            return stats[(int)name];
        }
        /// <summary>
        /// The returned delegate captures name, so it can be built once and applied to many giants.
        /// </summary>
        public static Func<GiantStats<T>, T> GetGiantStatGetter(GiantStatistic name)
        {
            return g => g.stats[(int)name];
        }
        public T this[GiantStatistic stat]
        {
            get { return stats[(int)stat]; }
            set { stats[(int)stat] = value; }
        }
        public void SetAll(T value)
        {
            for (int i = 0; i < stats.Length; i++)
                stats[i] = value;
        }
        /// <summary>
        /// Yields the values in enum order, Vigorous first.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)stats).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

    }
    public class GiantStatValue<T>
    {
        private GiantStatistic stat;
        private Func<GiantStats<int>, int> statGetter;
        public GiantStatistic Stat
        {
            get { return stat; }
            set
            {
                stat = value;
                // This setter is the only place statGetter is assigned, so Stat must be set before
                // the indexer is used.
                statGetter = GiantStats<int>.GetGiantStatGetter(stat);
            }
        }
        [ContentSerializer]
        public LevelBasedSetting<T> Levels { get; private set; }
        public T this[GiantStats<int> giant]
        {
            // Example: with levels at 0 and 5, a giant whose stat is 7 gets the value of level 5.
            get { return Levels[statGetter(giant)]; }
        }
    }
}
