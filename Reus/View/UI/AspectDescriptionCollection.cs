/*
 * Holds aspect descriptions keyed by name, filled through the XNA content serializer and then
 * looked up by string.
 */
namespace Reus.View.UI
{
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.Xna.Framework.Content;

	using QuaviBex;

	public class AspectDescriptionCollection
	{
		/// <summary>
		/// The content serializer reads and writes this private property. Setting it rebuilds the
		/// dictionary keyed by each description's Name, so duplicate names make ToDictionary throw.
		/// </summary>
		[ContentSerializer(ElementName = "Aspects", CollectionItemName = "Aspect")]
		private CategorizableCollection<AspectDescription> SerializableDescriptions
		{
			get
			{
				return new CategorizableCollection<AspectDescription>(this.descriptions.Values);
			}

			set
			{
				this.descriptions = value.ToDictionary(v => v.Name);
			}
		}

		private Dictionary<string, AspectDescription> descriptions = new Dictionary<string, AspectDescription>();

		/// <summary>
		/// Throws KeyNotFoundException for an unknown name; use TryGetValue when the name may be
		/// absent.
		/// </summary>
		public AspectDescription this[string ability]
		{
			get { return descriptions[ability]; }
		}

		public bool TryGetValue(string name, out AspectDescription val)
		{
			return descriptions.TryGetValue(name, out val);

		}
	}
}
