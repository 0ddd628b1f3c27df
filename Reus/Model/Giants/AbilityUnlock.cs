/*
 * Plain mutable pair of a giant statistic and an integer level, with no checks on either value and
 * no logic of its own.
 */
using Reus.Settings.Model.Giants;

namespace Reus.Model.Giants
{
	public class AbilityUnlock
	{
		private GiantStatistic statistic;
		private int level;
		public AbilityUnlock(GiantStatistic stat, int level)
		{
			this.statistic = stat;
			this.level = level;
		}
		public GiantStatistic Statistic
		{
			get { return this.statistic; }
			set { this.statistic = value; }
		}
		public int Level
		{
			get { return this.level; }
			set { this.level = value; }
		}
	}
}
