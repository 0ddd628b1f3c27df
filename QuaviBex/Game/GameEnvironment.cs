/*
 * Owns a service provider and the collection of game objects; Destroy tears down every object that
 * has no Parent.
 */
using System.ComponentModel;
using System.Linq;
using QuaviBex.Extensions;

namespace QuaviBex.Game
{
    public class GameEnvironment
    {
        private readonly ServiceProvider serviceProvider = new ServiceProvider();
        private readonly GameObjectCollection objects;

        public GameEnvironment()
        {
            objects = new GameObjectCollection();
        }

        [Browsable(false)]
        public ServiceProvider Services
        {
            get { return serviceProvider; }
        }

        [Browsable(false)]
        public GameObjectCollection Objects
        {
            get { return objects; }
        }

        public void Destroy()
        {
            // The roots are copied to an array first, so Objects isn't being enumerated while the
            // Destroy calls run; objects with a Parent are not destroyed directly by this loop.
            Objects
                .Where(obj => obj.Parent == null)
                .ToArray()
                .Foreach(obj => obj.Destroy());
        }
    }
}
