/*
 * Base for components that run coroutines. It registers with the game ticker on load and advances
 * every running coroutine once per tick. On unload it leaves the ticker and stops all coroutines.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Coroutines;
using QuaviBex.Game2D;

namespace Reus.View.Components
{
	/// <summary>
	/// A component that runs coroutines on the game ticker while its owner is loaded.
	/// </summary>
	public abstract class Behavior : GameComponent2D, ISynchronousTickable
	{
		private readonly CoroutineCollection coroutines = new CoroutineCollection();
		private IndexedListNode<ISynchronousTickable> tickerEntry;

		public ICoroutine StartCoroutine(IEnumerator routine, string name = null)
		{
			return this.coroutines.StartCoroutine(routine, name);
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			this.tickerEntry = this.Ticker.RegisterTickable(this);
		}

		protected override void OnUnload()
		{
			this.tickerEntry.Remove();
			// No coroutine started before unload carries over past it.
			this.coroutines.StopAllCoroutines();
			base.OnUnload();
		}

		/// <summary>
		/// Overrides must call the base method or the coroutines stop advancing.
		/// </summary>
		public virtual void Tick(GameTime gameTime)
		{
			this.coroutines.Tick();
		}
	}
}
