/*
 * Describes one particle effect loaded from content and attaches it to a game object on request.
 * The constructor sets defaults for optional fields: chance 1, unit scale, destroy-on-empty
 * enabled, and a 0.1 second threshold. AddVisualization builds a child object positioned by
 * Translation, Rotation and Scale, holding a particle system loaded from Path.
 */
using System;

namespace Reus.View.Nature {
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using QuaviBex;
	using QuaviBex.Game;
	using QuaviBex.Game2D;
	using System;

	public class ParticleVisualizer : IVisualization, INamedObject {

		public ParticleVisualizer() {
			this.Chance = 1f;
			this.Scale = Vector2.One;
			this.DestroyOnEmpty = true;
			// In seconds; AddVisualization converts it with TimeSpan.FromSeconds.
			this.DestroyTimeThreshold = 0.1;
		}


		[ContentSerializer(Optional = true)]
		public string Name { get; private set; }
		[ContentSerializer(Optional = true)]
		public float Chance { get; set; }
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

		public double EndTime { get; private set; }

		public void AddVisualization(GameObject gameObject) {
			// Unnamed visualizers produce a child named "Particles".
			GameObject particles = new GameObject(this.Name ?? "Particles");
			particles.Components.AddComponent(new Spatial2D(this.Translation, this.Rotation, this.Scale, 0));
			// StartTime is passed to the particle system.
			particles.Components.AddComponent(new ParticleSystemComponent(this.Path, 0, this.StartTime) { DestroyOnEmpty = this.DestroyOnEmpty, DestroyOnEmptyAfter = TimeSpan.FromSeconds(this.DestroyTimeThreshold) });
			gameObject.Children.Add(particles);
		}
	}
}
