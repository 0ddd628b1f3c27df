/*
 * Walks a GameObject tree through Parent and Children links, with descendant queries in two
 * orders. Example with A and B under the source, A1 under A, A2 under A1 and B1 under B: the
 * depth-first path yields A, B, A1, A2, B1, while breadth-first yields A, B, A1, B1, A2.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Game;
namespace QuaviBex.Extensions
{
    public static class GameObjectEx
    {
        public static IEnumerable<GameObject> GetDescendants(this GameObject source, bool depthFirst = true)
        {
            if (depthFirst)
            {
                return GetDescendantsDepthFirst(source);
            }

            return GetDescendantsBreadthFirst(source, false);
        }

        public static IEnumerable<GameObject> GetAncestors(this GameObject source)
        {
            // Starts at the parent, so the source itself is excluded and the nearest ancestor
            // comes first.
            GameObject ancestor = source.Parent;
            while(ancestor != null)
            {
                yield return ancestor;
                ancestor = ancestor.Parent;
            }
        }

        /// <summary>
        /// Returns all the leaves.
        /// </summary>
		public static IEnumerable<GameObject> GetLeaves(this GameObject source)
        {
            // The source itself is never returned, even when it has no children.
            return GetDescendantsDepthFirst(source).Where(c => c.Children.Count == 0);
        }

        /// <summary>
        /// Returns the "root" most parent of the object. If there is no parent then it must be the root. 
        /// </summary>
        public static GameObject GetRoot(this GameObject source)
        {
            GameObject parent = source;
            // An object with no parent is its own root.
            while (parent.Parent != null)
            {
                parent = parent.Parent;
            }

            return parent;
        }

        public static IEnumerable<GameObject> GetSelfAndDescendants(this GameObject source, bool depthFirst = true)
        {
            if (depthFirst)
            {
                return new [] { source }.Concat(GetDescendantsDepthFirst(source));
            }

            return GetDescendantsBreadthFirst(source, true);
        }

        private static IEnumerable<GameObject> GetDescendantsDepthFirst(this GameObject source)
        {
            // Lists every direct child first, then, for each child in turn, that child's
            // descendants by the same rule.
            return source.Children.Concat(source.Children.SelectMany(c => GetDescendantsDepthFirst(c)));
        }

		private static IEnumerable<GameObject> GetDescendantsBreadthFirst(this GameObject source, bool includeSelf)
        {
            var q = new Queue<GameObject>();

            // Seeding the queue with the source makes it the first item yielded; otherwise its
            // children start the queue.
            if (includeSelf)
            {
                q.Enqueue(source);
            }
            else
            {
                (source.Children).Foreach(q.Enqueue);
            }


            while (q.Count > 0)
            {
                GameObject child = q.Dequeue();
                yield return child;
                // Each yielded object's children join the back of the queue, which gives
                // level-by-level order.
                child.Children.Foreach(q.Enqueue);
            }
        }
	}
}
