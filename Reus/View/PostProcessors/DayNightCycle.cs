using Microsoft.Xna.Framework;
using QuaviBex.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Graphics;

namespace Reus.View.PostProcessors
{
	internal class DayNightCycle : IPostProcessor
	{
		private EffectParameter time;

		/// <summary>
		/// Current time for time-based animation.
		/// </summary>
		public GameTime Time { get; set; }

		/// <summary>
		/// effectName names the effect asset to load; it must declare a Time parameter.
		/// </summary>
		public DayNightCycle(ReferencedContentManager content, string effectName)
		{
			this.Effect = content.Load<Effect>(effectName);

			this.time = this.Effect.Parameters["Time"];

			this.Time = new GameTime();
		}

		public Effect Effect { get; private set; }

		public bool Enabled { get { return true; } }

		public void Prepare(Texture2D texture)
		{
			// Feeds total elapsed seconds to the shader; Time must be set by the owner or stays at
			// zero.
			this.time.SetValue((float)Time.TotalGameTime.TotalSeconds);
		}
	}
}
