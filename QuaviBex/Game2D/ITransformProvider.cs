/*
 * Exposes an object's world-space position, rotation, scale, depth, angle and transform matrix
 * with its inverse, plus an event that signals when the world transform changes.
 */
using System;
using Microsoft.Xna.Framework;

namespace QuaviBex.Game2D
{
    public interface ITransformProvider
    {
        event EventHandler<EventArgs> WorldTransformChanged;
        
        Vector2 WorldPosition { get; }
        float WorldRotation { get; }
        Vector2 WorldScale { get; }
        
        Matrix WorldTransform { get; }
        Matrix InverseWorldTransform { get; }
        float WorldDepth { get; }
        bool ApplyParallax { get; }
        float WorldAngle { get; }
    }
}
