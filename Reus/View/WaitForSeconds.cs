/*
 * Coroutine yield instruction that waits for an amount of game time rather than wall time. The end
 * time is fixed at construction from the Ticker service's total game time. Each MoveNext keeps the
 * coroutine waiting until that game time is reached.
 */
using System;
using Reus.View.Common;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using Reus.Settings.View;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Rendering;

namespace Reus.View
{
	public class WaitForSeconds : QuaviBex.Coroutines.IYieldInstruction, System.Collections.IEnumerator
	{
		private readonly Ticker ticker;
		private readonly TimeSpan endTime;

		public WaitForSeconds(GameEnvironment environment, float seconds)
		{
			ticker = environment.Services.GetService<Ticker>();
			// For example, creating this at 10 s with 2.5 seconds sets the end time to 12.5 s.
			endTime = ticker.CurrentGameTime.TotalGameTime + TimeSpan.FromSeconds(seconds);
		}

		public bool MoveNext()
		{
			// Continuing with that example, this returns true at 12.4 s and false at 12.5 s. Zero
			// or negative seconds finish on the first check.
			if (ticker.CurrentGameTime.TotalGameTime < endTime)
				return true;

			return false;
		}

		public void Reset()
		{
		}

		public object Current
		{
			get { return null; }
		}
	}
}
