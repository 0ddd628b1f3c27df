/*
 * Supplies the animation system's value operations for AnimationFrame through one shared
 * singleton. Create and Copy duplicate a frame's four fields, SetIdentity clears them, and Set
 * writes a value into an animatable property.
 */
using System;
using System.Linq;
using QuaviBex.Animation.Traits;
using Microsoft.Xna.Framework;
using QuaviBex.Graphics;

namespace QuaviBex.Game2D.Traits
{
    class AnimationFrameTraits : Singleton<AnimationFrameTraits>, IAnimationValueTraits<AnimationFrame>
    {
        static AnimationFrameTraits instance = new AnimationFrameTraits();

        #region IAnimationValueTraits<AnimationFrame> Members

        public void Add(ref AnimationFrame a, ref AnimationFrame b, ref AnimationFrame result)
        {
            throw new NotImplementedException();
        }

        public void Interpolate(ref AnimationFrame from, ref AnimationFrame to, float time, ref AnimationFrame result)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The new frame is built from all four fields of the reference, so it starts as an
        /// independent duplicate with the same index, source rectangle, origin and texture.
        /// </summary>
        public void Create(ref AnimationFrame reference, out AnimationFrame value)
        {
            value = new AnimationFrame(
                reference.Index,
                reference.SourceRectangle,
                reference.Origin,
                reference.Texture);
        }

        /// <summary>
        /// Writes field by field into the existing target rather than replacing it.
        /// </summary>
        public void Copy(ref AnimationFrame source, ref AnimationFrame target)
        {
            target.Index = source.Index;
            target.Origin = source.Origin;
            target.SourceRectangle = source.SourceRectangle;
            target.Texture = source.Texture;
        }

        /// <summary>
        /// The identity frame has index 0, zero origin, an empty rectangle and no texture.
        /// </summary>
        public void SetIdentity(ref AnimationFrame identity)
        {
            identity.Index = 0;
            identity.Origin = Vector2.Zero;
            identity.SourceRectangle = new Rectangle(0,0,0,0);
            identity.Texture = null;
        }

        public void Recycle(ref AnimationFrame value)
        {
        }

        /// <summary>
        /// Writes the value straight into the property's AnimationValue, with no blending against
        /// earlier values.
        /// </summary>
        public void Set(ref AnimationFrame value, QuaviBex.Animation.IAnimatableProperty<AnimationFrame> property)
        {
            property.AnimationValue = value;
        }

        public void Reset(QuaviBex.Animation.IAnimatableProperty<AnimationFrame> property)
        {
        }

        #endregion
    }
}
