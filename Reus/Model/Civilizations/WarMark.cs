/*
 * Records a war's outcome as loser and winner names plus the game time, and saves or loads itself
 * as a token dictionary.
 */
using System;
using Reus.IO;

namespace Reus.Model.Civilizations
{
	public class WarMark : ISerializable, IDeserializeInto
	{
		public string Loser;
		public string Winner;
		public TimeSpan HistoricalMoment;

		/// <summary>
		/// Builds the mark directly from a saved token.
		/// </summary>
		public WarMark(Token token)
		{
			this.Deserialize(token);
		}
		
		public WarMark(TimeSpan gameTime, string loser, string winner)
		{
			this.Loser = loser;
			this.Winner = winner;
			this.HistoricalMoment = gameTime;
		}
		
		public Token Serialize()
		{
			var t = new TokenDictionary ();
			t.Add ("Loser", Loser);
			t.Add ("Winner", Winner);
			// The time is stored as a long tick count and read back with TimeSpan.FromTicks.
			t.Add ("HistoricalMoment", HistoricalMoment.Ticks );
			return t;
		}
		
		public void Deserialize(Token token)
		{
			Loser = token.GetValue<string> ("Loser");
			Winner = token.GetValue<string> ("Winner");
			// A missing entry defaults to zero ticks.
			HistoricalMoment = TimeSpan.FromTicks(token.GetValue<long> ("HistoricalMoment", 0));
		}		
	}
}
