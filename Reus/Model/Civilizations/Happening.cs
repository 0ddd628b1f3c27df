/*
 * Represents an event at a location that performers join and leave. It counts as finished once it
 * has had a performer and all of them are gone, which spectator tasks wait for.
 */
namespace Reus.Model.Civilizations
{
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Xna.Framework;

    using QuaviBex;
    using Reus.IO;

    public class Happening
    {
        private readonly List<Guy> performers = new List<Guy>();

        private double duration;

        private double timePassed;

        private bool hadPerformers;

        public Happening(Vector2 loc, double duration)
        {
            this.hadPerformers = false;
            this.duration = duration;
            this.Location = loc;
            this.performers = new List<Guy>();
        }

        public bool IsFinished
        {
            get
            {
                // hadPerformers stays true after the last performer leaves, and a new happening
                // with no performers yet is not finished.
                return this.hadPerformers && this.performers.Count == 0;
            }
        }

        public Vector2 Location { get; set; }

        public void Update(GameTime gameTime)
        {
            this.timePassed += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void RegisterPerformer(Guy worker)
        {
            this.performers.Add(worker);
            this.hadPerformers = true;
        }

        public void UnregisterPerformer(Guy worker)
        {
            // List.Remove leaves the list unchanged for a worker that was never registered.
            this.performers.Remove(worker);
        }

        public bool HasPerformers
        {
            get
            {
                return this.performers.Any();
            }
        }
    }
}
