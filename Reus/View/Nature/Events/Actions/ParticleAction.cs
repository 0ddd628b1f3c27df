/*
 * Attaches a particle system to an asset's representation when an event fires, with placement,
 * timing and cleanup taken from content. Each Fire call creates a new child object, so firing
 * several times stacks several independent systems on the same representation.
 */
using System;
using Reus.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Nature.Events.Actions
{
    class ParticleAction : IEventAction
    {
        /// <summary>
        /// Defaults for the optional content fields: elements missing from the content keep these
        /// values, so Scale stays one and DestroyOnEmpty stays true with a 0.1 second threshold.
        /// </summary>
        public ParticleAction()
        {
            Scale = Vector2.One;
            DestroyOnEmpty = true;
            DestroyTimeThreshold = 0.1;
            DisableTime = 0;
        }

        [ContentSerializer]
        public string Path { get; private set; }
        [ContentSerializer(Optional = true)]
        public Vector2 Translation { get; private set; }
        [ContentSerializer(Optional = true)]
        public float Rotation { get; private set; }
        [ContentSerializer(Optional = true)]
        public Vector2 Scale { get; private set; }
        [ContentSerializer(Optional = true)]
        public bool DestroyOnEmpty { get; private set; }
        [ContentSerializer(Optional = true)]
        public double DestroyTimeThreshold { get; private set; }
        [ContentSerializer(Optional = true)]
        public float StartTime { get; private set; }
        [ContentSerializer(Optional = true)]
        public double DisableTime { get; private set; }
                
        public void Fire(Asset asset, GameObject assetRep)
        {
            var particleSystem = new GameObject("ParticleAction");
            particleSystem.Components.AddComponent(new Spatial2D(Translation, Rotation, Scale, 0));

            // A DisableTime of zero or less becomes null, so no disable time is set, while 2.5
            // becomes a 2.5 second TimeSpan; the default threshold of 0.1 becomes 100
            // milliseconds.
            particleSystem.Components.AddComponent(
                new ParticleSystemComponent(Path, 0, StartTime)
                {
                    DestroyOnEmpty = DestroyOnEmpty,
                    DestroyOnEmptyAfter = TimeSpan.FromSeconds(DestroyTimeThreshold),
                    DisableTime = DisableTime > 0 ? TimeSpan.FromSeconds(DisableTime) : (TimeSpan?)null
                }
            );
            
            assetRep.Children.Add(particleSystem);
        }
    }
}
