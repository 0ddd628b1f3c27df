/*
 * Exposes an existing GraphicsDevice through IGraphicsDeviceService by forwarding event
 * subscriptions straight to the device's own Disposing, DeviceReset and DeviceResetting events.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Graphics
{
    public class GraphicsDeviceService : IGraphicsDeviceService
    {
        public GraphicsDeviceService(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        #region IGraphicsDeviceService Members
        public GraphicsDevice GraphicsDevice { get; private set; }
        public event EventHandler<EventArgs> DeviceDisposing
        {
            // Handlers are stored on the device, not on this object, so they fire whenever the
            // device raises the event.
            add { GraphicsDevice.Disposing += value; }
            remove { GraphicsDevice.Disposing -= value; }
        }

        public event EventHandler<EventArgs> DeviceReset
        {
            add { GraphicsDevice.DeviceReset += value; }
            remove { GraphicsDevice.DeviceReset -= value; }
        }

        public event EventHandler<EventArgs> DeviceResetting
        {
            add { GraphicsDevice.DeviceResetting += value; }
            remove { GraphicsDevice.DeviceResetting -= value; }
        }

        public event EventHandler<EventArgs> DeviceCreated
        {
            // Subscriptions here are discarded, so handlers added to DeviceCreated are never
            // called by this class.
            add { }
            remove { }
        }

        #endregion
    }
}
