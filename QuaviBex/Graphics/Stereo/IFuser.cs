/*
 * Disposable stereo rendering contract with pre- and post-render hooks, per-eye Begin and End, an
 * eye-swap flag, and a clear that takes a Vector4 color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace QuaviBex.Graphics.Stereo
{
    public interface IFuser : IDisposable
    {
        bool SwapEyes { get; set; }
        void PreRender();
        void Begin(Eye eye);
        void End();
        void PostRender();
        void Clear(Vector4 color);
    }
}
