/*
 * Supplies the animation system's value operations for TextureAtlasSprite through a singleton. Set
 * pushes a value into an animatable property, and Reset puts the property back to its base value
 * when it has one.
 */
using System;
using System.Linq;
using QuaviBex.Animation.Traits;
using Microsoft.Xna.Framework;
using QuaviBex.Graphics;

namespace QuaviBex.Graphics
{
    class TextureAtlasSpriteAnimationTraits : Singleton<TextureAtlasSpriteAnimationTraits>, IAnimationValueTraits<TextureAtlasSprite>
    {

        #region IAnimationValueTraits<TextureAtlasSprite> Members

        public void Add(ref TextureAtlasSprite a, ref TextureAtlasSprite b, ref TextureAtlasSprite result)
        {
            throw new NotImplementedException();
        }

        public void Interpolate(ref TextureAtlasSprite from, ref TextureAtlasSprite to, float time, ref TextureAtlasSprite result)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The reference is ignored: every created value is a fresh default TextureAtlasSprite.
        /// </summary>
        public void Create(ref TextureAtlasSprite reference, out TextureAtlasSprite value)
        {
            value = new TextureAtlasSprite();
        }

        /// <summary>
        /// Copy is a plain assignment of source into the caller's target variable.
        /// </summary>
        public void Copy(ref TextureAtlasSprite source, ref TextureAtlasSprite target)
        {
            target = source;
        }

        public void SetIdentity(ref TextureAtlasSprite identity)
        {
            
        }

        public void Recycle(ref TextureAtlasSprite value)
        {
        }

        public void Set(ref TextureAtlasSprite value, QuaviBex.Animation.IAnimatableProperty<TextureAtlasSprite> property)
        {
            property.AnimationValue = value;
        }

        /// <summary>
        /// Without a base value the property keeps whatever animation value it already holds.
        /// </summary>
        public void Reset(QuaviBex.Animation.IAnimatableProperty<TextureAtlasSprite> property)
        {
            if (property.HasBaseValue)
                property.AnimationValue = property.BaseValue;
        }

        #endregion
    }
}
