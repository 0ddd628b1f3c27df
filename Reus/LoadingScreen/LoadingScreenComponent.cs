/*
 * Runs a queue of loadable items one at a time, driven by the draw loop. Items are queued with Add
 * before Initialize and can be reordered with Shuffle. Each Draw call loads the next item until
 * the cursor reaches the list count. When the last item loads, Finished is raised from that same
 * Draw call. nextItem is the shared cursor behind both progress and completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Extensions;

namespace Reus.LoadingScreen
{
    internal class LoadingScreenComponent : DrawableGameComponent
    {
        protected int nextItem = 0;

        /// <summary>
        /// Progress from 0 to 1; for example, 3 of 12 items loaded gives 0.25.
        /// </summary>
        public float FinishedPercentage { get { return nextItem / (float)loadableItems.Count; } }
        public bool IsDone { get { return nextItem == loadableItems.Count; } }

        public event EventHandler Finished;
        private bool initialized;

        private List<ILoadItem> loadableItems = new List<ILoadItem>();

        public LoadingScreenComponent(Microsoft.Xna.Framework.Game game): base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            initialized = true;
        }

        public void Shuffle()
        {
            this.loadableItems = LinqEx.Shuffle(this.loadableItems).ToList();
        }

        public override void Draw(GameTime gameTime)
        {
            if (!IsDone)
            {
                this.LoadNextItem();
                if (IsDone)
                {
                    var e = Finished;
                    if (e != null)
                    {
                        e(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected void LoadNextItem()
        {
            if (IsDone)
            {
                throw new Exception("Already done loading.");
            }

            // The post-increment moves the cursor before Load runs, so the item counts as loaded
            // even if Load throws.
            loadableItems[nextItem++].Load();
        }

        public void Add(ILoadItem item)
        {
            if (initialized)
            {
                throw new Exception("Cannot add an item that has already been added.");
            }

            this.loadableItems.Add(item);
        }
    }
}
