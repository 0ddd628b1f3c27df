/*
 * Draws one named sprite out of a texture atlas and picks a level-of-detail image each frame from
 * the sprite's on-screen size. The atlas comes either from an asset name, loaded through Content
 * in OnLoad, or from an AssetHandle passed in. Either way, the sprite is looked up by name on load
 * and again whenever the handle reports a swapped atlas. The resolved sprite is stored as an owner
 * property, which drives Visible, size and origin. CullAndLod chooses the LOD level that
 * RenderInternal then draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using QuaviBex;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.Content;

namespace QuaviBex.Game2D
{
    public class TextureAtlasSpriteComponent : SpriteComponent
    {
        /// <summary>
        /// The name of entry to reference when the requested entry is not found in the
        /// texture atlas.
        /// </summary>
        public const string DefaultPlaceholderName = "PLACEHOLDER";

        /// <summary>
        /// The default is null, so until a name is resolved the component reports itself invisible.
        /// </summary>
        public static readonly GamePropertyMetadata<TextureAtlasSprite> SpritePropertyMeta =
                GamePropertyDatabase.CreateProperty<TextureAtlasSprite>("Sprite", "Appearance", null, null);

        public TextureAtlasSprite Sprite
        {
            get
            {
                return Owner.GetValue(SpritePropertyMeta);                
            }
            set
            {
                Owner.SetValue(SpritePropertyMeta, value);
            }
        }

        public TextureAtlas Atlas
        {
            get { return textureAtlas; }
        }

        /// <summary>
        /// Returns the resolved sprite's name when there is one, otherwise the pending name. A new
        /// name is resolved at once if the component is loaded; before that it is only stored and
        /// is resolved by OnLoad.
        /// </summary>
        public string SpriteName
        {
            get
            {
                if (Sprite == null)
                    return spriteName;
                else
                    return Sprite.Name;
            }
            set
            {
                if (SpriteName == value)
                    return;

                spriteName = value;               
                if (IsLoaded)
                    CreateSpriteFromAtlas();
            }
        }

        private readonly string textureAtlasName;
        private string spriteName;
        private TextureAtlas textureAtlas;
        private AssetHandle<TextureAtlas> atlasHandle;
        private int initialLayer;

        private TextureAtlasLODLevel currentLodLevel;

          protected override void OnLoad()
          {
              base.OnLoad();

              // Only the name-based constructors leave the atlas null; the handle constructor has
              // already taken it from the handle.
              if (textureAtlas == null)
              {
                  atlasHandle = Content.LoadSwapable<TextureAtlas>(textureAtlasName);
                  textureAtlas = atlasHandle.Asset;
              }

              // The atlas-only constructor leaves the name null, so no sprite exists until
              // SpriteName is set.
              if (spriteName != null)
                  CreateSpriteFromAtlas();

              if (atlasHandle != null)
                  atlasHandle.Changed += OnAtlasChanged;
          }

        protected override void OnUnload()
        {
            if (atlasHandle != null)
                atlasHandle.Changed -= OnAtlasChanged;
            base.OnUnload();
        }

        /// <summary>
        /// Needs a resolved sprite; the origin comes from its LOD level 0.
        /// </summary>
        public override Vector2 GetOrigin()
        {
            var sprite = Sprite;
            return new Vector2(sprite.Origin.X, sprite.Origin.Y);
        }

        /// <summary>
        /// A missing name falls back to the atlas entry named PLACEHOLDER. If that lookup also
        /// fails, a KeyNotFoundException naming the sprite is thrown, with the first failure as its
        /// inner exception.
        /// </summary>
        private void CreateSpriteFromAtlas()
        {
            // Would have preferred to use TryGet, but we lose the exception
            // details then.
            try
            {
                Sprite = textureAtlas.Sprites[spriteName];
            }
            catch (KeyNotFoundException e)
            {
                // If a placeholder sprite exists, use it.
                try
                {
                    Sprite = textureAtlas.Sprites[DefaultPlaceholderName];
                }
                catch
                {
                    // Otherwise, re-throw the original exception
                    throw new KeyNotFoundException("Could not find the sprite '" + 
                        spriteName + "' (or a placeholder) in the texture atlas.", e);
                }
            }

            // The new sprite may differ in size and origin, so the cached world corners must be
            // recomputed.
            InvalidateWorldCorners();            
        }

        private void ConfigureTextureAtlas(TextureAtlas atlas)
        {
            textureAtlas = atlas;
            if (spriteName != null)
                CreateSpriteFromAtlas();
        }

        public override void Render(ISceneCamera2D camera)
        {
            OnBeforeRender(EventArgs.Empty);

            RenderInternal(0, camera);
        }

        /// <summary>
        /// Without a sprite, nothing is culled or drawn. The LOD level is re-chosen only while in
        /// view, so it keeps its last value off-screen.
        /// </summary>
        public override void CullAndLod(ISceneCamera2D camera)
        {
            var sprite = Sprite;
            if (sprite == null)
            {
                InViewFrustrum = false;
                return;
            }

            base.CullAndLod(camera);

            if (InViewFrustrum)
                currentLodLevel = sprite.GetOptimalLODLevel(currentPixelSize);
        }

        protected void RenderInternal(float depth, ISceneCamera2D camera)
        {
            SpriteEffects flipEffects = SpriteEffects.None;
            if (FlipHorizontally)
                flipEffects |= SpriteEffects.FlipHorizontally;

            if (FlipVertically)
                flipEffects |= SpriteEffects.FlipVertically;

            // Fades small sprites out: alpha is the squared pixel size minus 1/36, clamped to
            // 0..1. A pixel size of (0.1, 0.1) gives 0.02 - 0.028, which clamps to 0 and hides the
            // sprite. (0.5, 0.5) gives about 0.47, and (1, 1) gives 1.97, which clamps to 1.
            float alphaScale = MathHelper.Clamp(Vector2.Dot(currentPixelSize,
                                                            currentPixelSize) -
                                                            (1f / 36f),
                                                                    0, 1);


            // The texture, source rectangle and origin come from the chosen LOD level, not from
            // the sprite's level 0.
            RenderManager.SpriteBatch.Draw(currentLodLevel.Texture,
                                    Transform.WorldPosition,
                                    currentLodLevel.SourceRectangle,
                                    currentSpriteSize,
                                    Transform.WorldRotation,
                                    Shear,
                                    new Vector2(currentLodLevel.Origin.X, currentLodLevel.Origin.Y),
                                    TintColor * alphaScale,
                                    Transform.WorldDepth,
                                    flipEffects,
                                    Transform.ApplyParallax);
        }

        /// <summary>
        /// The unscaled size is the level-0 source rectangle in atlas pixels.
        /// </summary>
        protected override Vector2 CalculateSize()
        {
            var sprite = Sprite;
            return new Vector2(sprite.SourceRectangle.Width,
                               sprite.SourceRectangle.Height);
        }

        /// <summary>
        /// The incoming rectangle is relative to the sprite, so it is moved into atlas coordinates
        /// and clipped to the sprite. Example: a sprite at (100,50,32,32) with input (10,10,40,40)
        /// gives (110,60,40,40), which is clipped to (110,60,22,22).
        /// </summary>
        protected override Rectangle ValidateSourceRectangle(Rectangle sourceRectangle)
        {
            var sprite = Sprite;
            sourceRectangle.Offset(sprite.SourceRectangle.Location);
            return Rectangle.Intersect(sprite.SourceRectangle, sourceRectangle);
        }

        public TextureAtlasSpriteComponent(string atlasName, string spriteName, int layer = 0)
            : this(layer)
        {
            // Blank or whitespace names are also rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(atlasName))
                throw new ArgumentNullException("atlasName");

            if (string.IsNullOrWhiteSpace(spriteName))
                throw new ArgumentNullException("spriteName");

            this.textureAtlasName = atlasName;
            this.spriteName = spriteName;
        }

        public TextureAtlasSpriteComponent(string atlasName, int layer = 0)
            : this(layer)
        {
            this.textureAtlasName = atlasName;
        }

        /// <summary>
        /// The atlas is taken from the handle now, but the sprite is still resolved in OnLoad.
        /// </summary>
        public TextureAtlasSpriteComponent(AssetHandle<TextureAtlas> textureAtlas, string spriteName, int layer = 0)
            : this(layer)
        {
            if (textureAtlas == null)
                throw new ArgumentNullException("textureAtlas");

            if (string.IsNullOrWhiteSpace(spriteName))
                throw new ArgumentNullException("spriteName");

            this.atlasHandle = textureAtlas;
            this.textureAtlas = atlasHandle.Asset;
            this.spriteName = spriteName;  
        }

        /// <summary>
        /// Rebinds to the atlas from the handle that raised the event and re-resolves the current
        /// name against it.
        /// </summary>
        private void OnAtlasChanged(object sender, EventArgs e)
        {
            var atlasHandle = (AssetHandle<TextureAtlas>)sender;
            ConfigureTextureAtlas((TextureAtlas)atlasHandle);
        }

        public TextureAtlasSpriteComponent(int layer)
        {
            this.initialLayer = layer;
        }

        public override void PreCull(ISceneCamera2D camera)
        {
        }

        public override void PreRender(ISceneCamera2D camera)
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();         

            Layer = initialLayer;
            // Visible depends on Sprite, so any sprite change raises the visibility notification.
            Owner.Properties.Get(SpritePropertyMeta).Changed += (s, e) => OnVisibleChanged();
         }

        public override bool Visible
        {
            get
            {
                return Sprite != null && base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }
    }
}
