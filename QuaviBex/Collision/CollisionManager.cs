/*
 * Keeps a flat list of collision components and answers rectangle queries by testing every
 * registered component's world collision rectangle in turn. A component is seen by Query only
 * after Add. Update does nothing, so a moved component is still found because Query reads its
 * current WorldCollisionRectangle on every call.
 */
using System;
using System.Collections.Generic;

using QuaviBex.Game;

namespace QuaviBex.Collision
{
    public class CollisionManager : ICollisionService
    {
        private readonly List<CollisionComponent> objects = new List<CollisionComponent>();

        public void Add(CollisionComponent collidable)
        {
            if (collidable == null)
                throw new ArgumentNullException("collidable");

            if (collidable.Owner == null)
                throw new ArgumentException("The collidable must have an owner.");

            this.objects.Add(collidable);
        }

        public void Remove(CollisionComponent collidable)
        {
            this.objects.Remove(collidable);
        }

        public void Update(CollisionComponent collidable)
        {
        }

        public void Query(Microsoft.Xna.Framework.Rectangle rect, IList<CollisionComponent> result, GameObject ignore)
        {
            foreach (var item in this.objects)
            {
                // Matches are appended to result without clearing it, so a caller reusing one list
                // must clear it between queries. The owner test lets a caller leave out its own
                // object's components.
                if (item.WorldCollisionRectangle.Intersects(rect)
                    && item.Owner != ignore)
                    result.Add(item);
            }
        }
    }
}
