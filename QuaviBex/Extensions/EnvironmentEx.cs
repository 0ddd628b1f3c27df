/*
 * Collects components of a given type from every object in a game environment as one flat
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Game;

namespace QuaviBex.Extensions
{
    public static class EnvironmentEx
    {
        public static IEnumerable<T> FindAllComponents<T> (this GameEnvironment source, bool depthFirst = true)
        {
            // Results follow the order of the environment's objects, then each object's own
            // component order.
            return source.Objects.SelectMany (obj => obj.Components.FindComponents<T> (), (obj, c) => c);
        }

        public static IEnumerable<GameComponent> FindAllComponents (this GameEnvironment source, Type type, bool depthFirst = true)
        {
            return source.Objects.SelectMany (obj => obj.Components.FindComponents (type), (obj, c) => c);
        }
    }
}
