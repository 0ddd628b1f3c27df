/*
 * Content-loaded description of how an animal is drawn: its name, source entries, a representation
 * factory, and a full and small icon.
 */
namespace Reus.View.Nature.Animals {
	using Reus.View.Common;
	using Microsoft.Xna.Framework.Content;
	using Reus.View.Animals;
	using QuaviBex;

	public class AnimalVisualDescription : INamedObject {
		[ContentSerializer]
		public string Name { get; private set; }
		/// <summary>
		/// Sources is flattened, so each entry appears directly as a "Source" element rather than
		/// inside a wrapping element.
		/// </summary>
		[ContentSerializer(FlattenContent = true, CollectionItemName = "Source")]
		public string[] Sources { get; private set; }
		[ContentSerializer]
		public IAnimalRepresentationFactory RepresentationFactory { get; private set; }
		[ContentSerializer]
		public IconComponentFactory Icon { get; private set; }
		[ContentSerializer]
		public string SmallIcon { get; private set; }
	}
}
