/*
 * Declares a registry of collision components that callers add, remove and update, and query by
 * rectangle into a caller-supplied list, optionally skipping one game object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using QuaviBex.Game;

namespace QuaviBex.Collision
{
    public interface ICollisionService
    {
        void Add(CollisionComponent collidable);
        void Remove(CollisionComponent collidable);
        void Update(CollisionComponent collidable);

        void Query(Rectangle rect, IList<CollisionComponent> result, GameObject ignore = null);
    }
}
