/*
 * A weighted group of visualizations with wind settings and the events tied to it, loaded from
 * content and enumerable over its visuals.
 */
namespace Reus.View.Nature {
	using Microsoft.Xna.Framework.Content;
	using Reus.View.Nature.Events;
	using System.Collections;
	using System.Collections.Generic;

	public class VisualizationSet : IEnumerable<IVisualization> {
		[ContentSerializer(Optional = true)]
		public float WindStrength { get; set; }
		[ContentSerializer(Optional = true)]
		public float Drift { get; set; }
		[ContentSerializer]
		public IVisualization[] Visuals { get; set; }
		[ContentSerializer]
		public float Chance { get; set; }
		[ContentSerializer(FlattenContent = true, CollectionItemName = "Event")]
		public IEvent[] Events { get; private set; }
		[ContentSerializer(FlattenContent = true, CollectionItemName = "NamedEvent")]
		public string[] NamedEvents { get; private set; }

		public VisualizationSet() {
			// Optional fields default here: wind strength 0.1, and empty event arrays rather than
			// null when the content omits them.
			this.WindStrength = 0.1f;
			this.Events = new IEvent[0];
			this.NamedEvents = new string[0];
		}

		/// <summary>
		/// Enumeration yields the items of the Visuals array in order.
		/// </summary>
		public IEnumerator<IVisualization> GetEnumerator() {
			return ((IEnumerable<IVisualization>)this.Visuals).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}
	}
}
