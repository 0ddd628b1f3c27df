/*
 * Contract for a post-process pass: an effect, an enabled flag and a preparation step taking a
 * texture.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Reus.View.PostProcessors
{
	interface IPostProcessor
	{
		Effect Effect { get; }

		bool Enabled { get; }

		void Prepare(Texture2D texture);
	}
}
