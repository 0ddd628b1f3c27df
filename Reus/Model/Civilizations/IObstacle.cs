/*
 * A circular obstacle given by a position and a radius.
 */
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations
{
	public interface IObstacle
	{
		Vector2 ObstaclePosition { get; }
		float ObstacleRadius { get; }
	}
}
