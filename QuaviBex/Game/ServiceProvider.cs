using System;
using Microsoft.Xna.Framework;

namespace QuaviBex.Game
{
    /// <summary>
    /// The services of a GameEnvironment, kept in XNA's service container; GetService gives null
    /// for a service that was never added.
    /// </summary>
    public class ServiceProvider : GameServiceContainer
    {
        public bool HasService(Type type)
        {
            return GetService(type) != null;
        }
    }
}
