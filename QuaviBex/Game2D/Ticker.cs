/*
 * Keeps a list of synchronous tickables and ticks each once per TickAll, passing on the caller's
 * GameTime. Registering returns the list node that serves as the handle for unregistering. TickAll
 * also accumulates its own running total of elapsed time, exposed as CurrentGameTime.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Collections;

namespace QuaviBex.Game2D
{
    public class Ticker
    {
        readonly IndexedList<ISynchronousTickable> synchronousTickables = new IndexedList<ISynchronousTickable>();
        GameTime tickTime = new GameTime();

        public IndexedListNode<ISynchronousTickable> RegisterTickable(ISynchronousTickable tickable)
        {
            return synchronousTickables.Add(tickable);
        }

        public void UnregisterTickable(IndexedListNode<ISynchronousTickable> entry)
        {
            synchronousTickables.Remove(entry);
        }

        public void TickAll(GameTime gameTime)
        {
            TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
            tickTime = new GameTime(tickTime.TotalGameTime + elapsedGameTime, elapsedGameTime);

            // Ticking a snapshot array means a tickable registered during the loop first ticks on
            // the next TickAll, and one unregistered during it still ticks this time.
            ISynchronousTickable[] tickables = synchronousTickables.ToArray();

            foreach (ISynchronousTickable tickable in tickables)
                tickable.Tick(gameTime);
        }
        
        public GameTime CurrentGameTime { get { return tickTime; } }
    }
}
