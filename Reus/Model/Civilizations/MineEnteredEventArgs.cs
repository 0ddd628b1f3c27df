/*
 * Event payload pairing a mine with a flag for whether it was entered; both stay writable after
 * construction.
 */
using System;
using Reus.Model.Mines;

namespace Reus.Model.Civilizations
{
	public class MineEnteredEventArgs : EventArgs
	{
		public MineEnteredEventArgs (bool entered, MineAsset mine)
		{
            Entered = entered;
            Mine = mine;
		}

		public MineAsset Mine {get; set; }

		public bool Entered { get; set; }
	}
}
