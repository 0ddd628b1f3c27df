/*
 * Fires the event whenever an aspect of the represented model becomes active. Initialize creates a
 * handler that is kept alive only by its event subscriptions: it listens for aspects added to the
 * model and for activation of each inactive aspect. It removes those subscriptions when the
 * representation unloads. Each call to Initialize adds a separate handler.
 */
using System;
using Reus.Model;
using Reus.Model.Aspects;
using Reus.Model.Flora;
using QuaviBex.Extensions;
using QuaviBex.Game;

namespace Reus.View.Nature.Events
{
    public class AspectUnwrappedEvent : Event
    {
        public override void Initialize(GameObject representation, Asset asset, NatureAssetRepresentation assetRepresentation, bool isRuntimeAdd)
        {
            new AspectUnwrappedHandler(assetRepresentation, this);
        }

        private class AspectUnwrappedHandler
        {
            private readonly AspectUnwrappedEvent evt;
            private readonly NatureAssetRepresentation representation;

            public AspectUnwrappedHandler(NatureAssetRepresentation representation, AspectUnwrappedEvent evt)
            {
                this.representation = representation;
                this.evt = evt;
                Subscribe();
            }

            private void Subscribe()
            {
                this.representation.Unloaded += this.OnRepresentationUnloaded;
                this.representation.Model.Aspects.Added += this.OnGeneAdded;
                // Aspects already present are hooked to Activated, including any that are already
                // active.
                this.representation.Model.Aspects.Foreach(this.SubscribeToGene);
            }

            private void OnGeneAdded(object sender, AspectEventArgs e)
            {
                // An aspect added while already active fires the event at once and is not hooked
                // to Activated.
                if (e.Aspect.IsActive)
                {
                    this.Trigger();
                    return;
                }
                this.SubscribeToGene(e.Aspect);
            }

            private void SubscribeToGene(Aspect aspect)
            {
                aspect.Activated += OnGeneActivated;
            }

            private void OnGeneActivated(object sender, EventArgs e)
            {
                Trigger();
            }

            private void OnRepresentationUnloaded(object sender, EventArgs e)
            {
                Unsubscribe();
            }

            private void Unsubscribe()
            {
                this.representation.Unloaded -= OnRepresentationUnloaded;
                this.representation.Model.Aspects.Added -= this.OnGeneAdded;
                // Unhooks every aspect that is still in the collection; aspects removed earlier
                // keep their subscription.
                this.representation.Model.Aspects.Foreach(this.UbsubscribeFromGene);
            }

            private void UbsubscribeFromGene(Aspect aspect)
            {
                aspect.Activated -= this.OnGeneActivated;
            }

            private void Trigger()
            {
                this.evt.Fire(this.representation);
            }
        }
    }
}
