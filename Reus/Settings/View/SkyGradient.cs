using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex;

namespace Reus.Settings.View
{
	/// <summary>
	/// Settings/View/SkyGradient: the sky's colour gradients, one per mood. The sky takes the first
	/// mood whose apathy limit the planet's mean apathy does not exceed.
	/// </summary>
	public class SkyGradient
	{
		public class Mood
		{
			public string Name { get; set; }

			/// <summary>
			/// The highest mean apathy this mood is shown for.
			/// </summary>
			public float MaxApathy { get; set; }

			public ColorGradient Gradient { get; set; }
		}

		/// <summary>
		/// Radius of the sky relative to sea level.
		/// </summary>
		public float Scale { get; set; }

		[ContentSerializer(CollectionItemName = "Mood")]
		public List<Mood> Moods { get; set; }

		public Mood GetMoodByApathy(float apathy)
		{
			return this.Moods.FirstOrDefault(m => apathy <= m.MaxApathy) ?? this.Moods.Last();
		}

		public Mood GetMoodByName(string name)
		{
			return this.Moods.First(m => m.Name == name);
		}
	}
}
