namespace Reus.View.Giants
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    using Microsoft.Xna.Framework.Graphics;

    using Model.Giants.Thought;

    using QuaviBex;
    using QuaviBex.Extensions;

    /// <summary>
    /// Manages thought representations for a giant.
    /// </summary>
    internal class ThoughtManager : IDisposable
    {
        private readonly GiantRepresentation giant;

        /// <summary>
        /// Maps thought models to their appropriate representations.
        /// </summary>
        private readonly Dictionary<IThought, ThoughtRepresentation> thoughts;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThoughtManager"/> class.
        /// </summary>
        /// <param name="representation">The giant this manager handles.</param>
        public ThoughtManager(GiantRepresentation representation)
        {
            // The constructor subscribes before showing existing thoughts, so every thought gets
            // exactly one representation.
            this.giant = representation;

            this.thoughts = new Dictionary<IThought, ThoughtRepresentation>();
            giant.Model.Thoughts.CollectionChanged += this.OnCollectionChanged;
            giant.Model.Thoughts.Foreach(ShowThought);
        }

        /// <summary>
        /// Called when [collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A reset carries no old items, so every tracked thought is faded out and the map is
            // cleared.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.RemoveAllThoughts();
                return;
            }

            if (e.NewItems != null)
            {
                // Adding a thought that is already tracked throws, because Dictionary.Add rejects
                // duplicate keys.
                e.NewItems.OfType<IThought>().Foreach(ShowThought);
            }

            if (e.OldItems != null)
            {
                e.OldItems.OfType<IThought>().Foreach(RemoveThought);
            }
        }

        /// <summary>
        /// Removes all thoughts from the giant.
        /// </summary>
        private void RemoveAllThoughts()
        {
            // Fades out each thought rather than removing it at once; the map is cleared only
            // after the loop because the loop enumerates it.
            foreach (var thought in this.thoughts.Values)
            {
                thought.FadeAndDie();
            }

            this.thoughts.Clear();
        }

        /// <summary>
        /// Shows a thought.
        /// </summary>
        /// <param name="thought">The thought.</param>
        private void ShowThought(IThought thought)
        {
            var representation = new ThoughtRepresentation(this.giant, thought);
            this.thoughts.Add(thought, representation);

            representation.Initialize(this.giant.Environment);
        }

        /// <summary>
        /// Removes a thought from the giant.
        /// </summary>
        /// <param name="thought">
        /// The thought.
        /// </param>
        private void RemoveThought(IThought thought)
        {
            // Throws KeyNotFoundException if the thought was never shown, for example after a
            // reset.
            var representation = this.thoughts[thought];
            this.thoughts.Remove(thought);

            representation.FadeAndDie();
        }

        /// <summary>
        /// Dumps allocated resources.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes first so no collection change can arrive while thoughts are being torn
            // down.
            this.giant.Model.Thoughts.CollectionChanged -= this.OnCollectionChanged;
            this.RemoveAllThoughts();
        }
    }
}
