using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model.Giants;

namespace Reus.Model
{
	/// <summary>
	/// Stores a level based setting and allows to get a value from it by passing
	/// along a <see cref="GiantStats"/> instance, using the configured <see cref="GiantStatistic"/>.
	/// </summary>
	/// <typeparam name="T">The type of the stored values.</typeparam>
	public class GiantStatValue<T>
	{
		private GiantStatistic stat;

		private Func<GiantStats<Int32>, Int32> statGetter;

		/// <summary>
		/// Stores the stat that satisfies the GiantStats type that is passed along in the this[] indexer.
		/// </summary>
		public GiantStatistic Stat
		{
			get { return this.stat; }
			set
			{
				this.stat   = value;
				// The getter is cached when Stat is set; indexing before Stat is assigned has no
				// getter to call.
				this.statGetter = GiantStats<Int32>.GetGiantStatGetter(this.stat);
			}
		}

		[ContentSerializer]
		public LevelBasedSetting<T> Levels { get; private set; }

		public T this[GiantStats<Int32> giant]
		{
			get
			{
				// The giant's chosen stat value is used as the level index into Levels.
				return this.Levels[this.statGetter(giant)];
			}
		}

	}
}
