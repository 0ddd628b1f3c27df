/*
 * Keeps its owner turned to match the camera every tick. It converts the direction of the camera
 * view's right vector into a 2D rotation on the owner's Spatial2D.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Components
{
    internal class BillboardComponent : GameComponent2D, ISynchronousTickable
    {
        private float requestedRotation;
        private IndexedListNode<ISynchronousTickable> tickerEntry;

        protected override void OnLoad()
        {
            base.OnLoad();
            tickerEntry = Ticker.RegisterTickable(this);
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            // The ticker entry is removed only while it is still valid, so a repeated or early
            // unload does nothing.
            if (tickerEntry != null && tickerEntry.IsValid)
            {
                tickerEntry.Remove();
            }
        }

        public void Tick(GameTime gameTime)
        {
            Vector3 right = RenderManager.Camera.View.Right;
            // Atan2 of the right vector gives its screen angle; a right vector of (0, 1) yields
            // π/2.
            requestedRotation = (float)Math.Atan2(right.Y, right.X);
            Owner.SetValue(Spatial2D.RotationPropertyMeta, requestedRotation);
        }
    }
}
