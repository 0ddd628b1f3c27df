/*
 * Declares a 2D object drawn through PreRender and Render against a camera, exposing its layer,
 * position, angle and a BeforeRender event.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game2D;

namespace QuaviBex.Graphics
{
    public interface IRenderable2D
    {
        void PreRender(ISceneCamera2D camera);
        void Render(ISceneCamera2D camera);
        
        int Layer { get; }
        
        Vector3 Position { get; }
        
        float Angle { get; }
        
        event EventHandler BeforeRender;
    }
}
