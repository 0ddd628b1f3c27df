using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// Defines a generic, static obstacle that can be positioned and sized
    /// at will. Can be added to other collections through indirection
    /// (ObstacleWrappers) whose Tags control when the obstacle is active.
    /// </summary>
    public class GenericObstacle : IObstacle
    {
        #region IObstacle Members

        public Vector2 ObstaclePosition { get; set; }

        public float ObstacleRadius { get; set; }

        #endregion
    }
}
