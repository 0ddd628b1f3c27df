/*
 * Declares a 2D camera's view and projection matrices, extents, aspect ratio, eye and view
 * frustum, plus a conversion from screen positions to world positions.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Graphics.Stereo;

namespace QuaviBex.Graphics
{
    public interface ISceneCamera2D
    {
        Matrix View { get; }
        Matrix Projection { get; }
        
        Vector2 LocalExtends { get; set; }
        Vector2 WorldExtends { get; }

        float AspectRatio { get; set; }
        
        Eye Eye { get; set; }
        
        ViewFrustrum2D ViewFrustrum2D { get; set; }
        
        Vector2 ConvertToWorld(Vector2 screenPosition);
    }
}
