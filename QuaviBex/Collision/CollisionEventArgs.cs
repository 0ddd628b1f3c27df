using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace QuaviBex.Collision
{
    /// <summary>
    /// Contains Information on a collision between two physical components. Passed as a parameter to the entity's OnCollision method.
    /// </summary>
    public class CollisionEventArgs : EventArgs
    {
        GameObject collidedObject;
        public GameObject CollidedObject { get { return collidedObject; } }

        public CollisionEventArgs(GameObject obj)
        {
            collidedObject = obj;
        }

        /// <summary>
        /// Set separately from the constructor; it stays zero unless assigned.
        /// </summary>
        public Vector2 Normal {get;set;}
    }    
}
