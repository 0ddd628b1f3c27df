/*
 * Lets a view object report whether a world-space point falls on it.
 */
using Microsoft.Xna.Framework;

namespace Reus.View.Common
{
	public interface IHitTestable
	{
		bool HitTest(Vector2 worldPosition);
	}
}
