/*
 * Base for giant views. It holds the model, declares the abstract layer and hit test, and forwards
 * the model's Triggered events by name to a virtual OnTriggered(string) that subclasses override.
 * While loaded, it also shows a target indicator, replacing it whenever the target position
 * changes.
 */
using System;

using Reus.Model;
using Reus.Model.Giants;

using Reus.View.Common;

using Microsoft.Xna.Framework;

using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Giants
{
    public abstract class GiantRepresentation : GameObject2D, IRepresentation<Giant>, IHitTestable
    {
        private GiantTargetRepresentation targetIndicator;

        /// <summary>
        /// The model is fixed by the constructor and cannot be reassigned.
        /// </summary>
        public Giant Model { get; private set; }

        public abstract Layers Layer { get; protected set; }

        protected GiantRepresentation(Giant model)
        {
            this.Model = model;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            this.Model.Triggered += this.OnTriggered;
            this.Model.PropertyChanged[GiantProperties.TargetPosition] += this.OnTargetPositionChanged;
        }

        private void OnTargetPositionChanged(object sender, PropertyChangedEventArgs<GiantProperties> e)
        {
            // The old indicator is removed first, so at most one exists at a time.
            if (this.targetIndicator != null)
            {
                this.targetIndicator.Remove();
                this.targetIndicator = null;
            }

            // A null target position only clears the indicator and creates no new one.
            if (this.Model.TargetPosition != null)
            {
                this.targetIndicator = new GiantTargetRepresentation(this.Model, (float)this.Model.TargetPosition);
                // The indicator is initialized with this object's environment and is not added to
                // Children.
                this.targetIndicator.Initialize(Environment);
            }
        }

        protected override void OnUnload()
        {
            this.Model.Triggered -= this.OnTriggered;

            base.OnUnload();
        }

        private void OnTriggered(object sender, TriggeredEventArgs e)
        {
            OnTriggered(e.Name);
        }

        protected virtual void OnTriggered(string name)
        {
        }

        public abstract bool HitTest(Vector2 worldPosition);
    }
}
