/*
 * Draws a single texture, or one rectangle of it, with the inherited transform, tint, shear and
 * flip settings, and can answer hit tests by pixel alpha. The texture is either named or given
 * directly. A name only loads the texture once the component is loaded. Layer, origin and source
 * rectangle passed to constructors are held in fields until attach writes them into the owner's
 * properties. When alpha hit testing is on, the alpha of every pixel in the source rectangle is
 * cached and rebuilt whenever the texture, the source rectangle or the flag changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Graphics;

namespace QuaviBex.Game2D
{
    /// <summary>
    /// Renderable sprite component with an initial constant image (does not support animations).
    /// </summary>
    public class StaticSpriteComponent : SpriteComponent
    {
        /// <summary>
        /// Off by default, so no alpha cache is built unless a caller enables it.
        /// </summary>
        public static readonly GamePropertyMetadata<bool> IsAlphaHitTestEnabledPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsAlphaHitTestEnabled", "Behavior", null, false);

        private string textureName;
        private Texture2D texture;

        private readonly int initialLayer;
        private readonly Vector2 initialOrigin;
        private readonly Rectangle? initialSourceRectangle;
        /// <summary>
        /// One alpha byte per pixel of the source rectangle clipped to the texture, row by row from
        /// its top; null when no cache is built.
        /// </summary>
        private byte[] alphaData;

        /// <summary>
        /// Stores the DirectX texture.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                // Assigning a texture also takes its name, so Load will not reload it. It also
                // drops the cached alpha, which is rebuilt only when loaded and alpha hit testing
                // is on.
                texture = value;
                textureName = value.Name;
                alphaData = null;
                if (IsLoaded && texture != null && IsAlphaHitTestEnabled)
                {
                    CacheAlphaMap();
                }
            }
        }

        /// <summary>
        /// Filename of the initial texture of this sprite.
        /// </summary>
        public string TextureName
        {
            get { return textureName; }
            set
            {
                textureName = value;
                // Before load only the name is stored; the Load call in OnLoad fetches the
                // texture.
                if (IsLoaded)
                {
                    Texture = Content.LoadSwapable<Texture2D>(value);
                }
            }
        }

        protected override Vector2 CalculateSize()
        {
            // Used by Size only when neither an explicit size nor a source rectangle is set.
            return texture == null ? new Vector2(0,0) : new Vector2(texture.Width, texture.Height);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Constructor arguments are applied here because these properties are stored on the
            // owner and reached through Owner.
            Layer = initialLayer;
            Origin = initialOrigin;
            SourceRectangle = initialSourceRectangle;

            Owner.Properties.Get(IsAlphaHitTestEnabledPropertyMeta).Changed += OnAlphaHitTestChanged;
            Owner.Properties.Get(SourceRectanglePropertyMeta).Changed += OnSourceRectangleChanged;
        }

        /// <summary>
        /// The cache covers only the source rectangle, so a new rectangle invalidates it.
        /// </summary>
        private void OnSourceRectangleChanged(object sender, GamePropertyEventArgs<Rectangle?> e)
        {
            alphaData = null;
            if (IsAlphaHitTestEnabled && texture != null)
            {
                CacheAlphaMap();
            }
        }

        private void OnAlphaHitTestChanged(object sender, GamePropertyEventArgs<bool> e)
        {
            alphaData = null;
            // Uses the new value carried by the event argument rather than rereading the property.
            if (e.CoercedValue && texture != null)
            {
                CacheAlphaMap();
            }
        }

        /// <summary>
        /// Determines the origin of the bitmap.
        /// </summary>
        public Vector2 Origin
        {
            get { return Owner.GetValue(OriginPropertyMeta); }
            set { Owner.SetValue(OriginPropertyMeta, value); }
        }

        public bool IsAlphaHitTestEnabled { 
            get { return Owner.GetValue(IsAlphaHitTestEnabledPropertyMeta); }
            set{ Owner.SetValue(IsAlphaHitTestEnabledPropertyMeta, value);}
        }

        /// <summary>
        /// Load image texture after loading.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();
            Load();
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            alphaData = null;
        }

        public override Vector2 GetOrigin()
        {
            return Origin;
        }

        protected virtual void Load()
        {
            // Skips loading when the current texture already has the requested name, for example
            // one set directly through the constructor.
            if (!string.IsNullOrEmpty(TextureName) && (Texture == null || Texture.Name != TextureName))
            {
                Texture = Content.LoadSwapable<Texture2D>(TextureName);
            }

            if (IsAlphaHitTestEnabled && Texture != null)
            {
                CacheAlphaMap();
            }
        }

        private void CacheAlphaMap()
        {
            alphaData = null;
            
            // Clipping to the texture bounds keeps GetData inside the texture. A rectangle
            // entirely outside gives zero area and leaves the cache null, so HitTestAlpha then
            // accepts any point inside the sprite.
            Rectangle sourceRectangle = SourceRectangle == null ? texture.Bounds : Rectangle.Intersect(SourceRectangle.Value, texture.Bounds);
            if(sourceRectangle.Width == 0 || sourceRectangle.Height == 0)
            {
                return;
            }

            Color[] textureData = new Color[sourceRectangle.Width * sourceRectangle.Height];
            // Reads the rectangle's pixels in row-major order into a buffer of exactly width times
            // height.
            texture.GetData<Color>(0, sourceRectangle, textureData, 0, textureData.Length);

            alphaData = new byte[textureData.Length];
            for (int i = 0; i < alphaData.Length; i++)
            {
                alphaData[i] = textureData[i].A;
            }
        }

        #region IRenderable

        /// <summary>
        /// Clipping is fine in the default implementation. No pre-processing stage needed.
        /// </summary>
        public override void PreCull(ISceneCamera2D camera)
        {
            // NOP
        }

        /// <summary>
        /// Preprocessing step for culled sprites.
        /// </summary>
        public override void PreRender(ISceneCamera2D camera)
        {
            // NOP
        }

        /// <summary>
        /// Render the image.
        /// </summary>
        public override void Render(ISceneCamera2D camera)
        {
            // Do not render if we are not loaded.
            if (Texture == null)
                return;

	        // Create flip mask
	        SpriteEffects flipEffects = SpriteEffects.None;
	        // The flags combine, so both flips together turn the image by a half turn.
	        if(FlipVertically)
		        flipEffects |= SpriteEffects.FlipVertically;
            if (FlipHorizontally)
                flipEffects |= SpriteEffects.FlipHorizontally;
            
	        // Draw sprite
            Color mixedColor = this.TintColor;
            
            // The destination size is the sprite size scaled by the world scale, the same size
            // CullAndLod measures.
            RenderManager.SpriteBatch.Draw
	        (
                Texture,
                Transform.WorldPosition,
                SourceRectangle,
                this.Size * Transform.WorldScale,
                this.Transform.WorldRotation,
                this.Shear,
                Origin,
                mixedColor,
                Transform.WorldDepth,
                flipEffects,
                Transform.ApplyParallax
	        );
        }

        #endregion

        #region Constructor

        public StaticSpriteComponent()
        {
        }

        public StaticSpriteComponent(string filename, int layer)
        {
            this.TextureName = filename;
            this.initialLayer = layer;
        }

        public StaticSpriteComponent(string filename, int layer, Vector2 origin)
            : this(filename, layer)
        {
            this.initialOrigin = origin;
        }

        public StaticSpriteComponent(Texture2D image, Rectangle sourceRectangle, Vector2 origin, int layer)
        {
            // Goes through the Texture setter; IsLoaded is not yet true, so no alpha cache is
            // built here.
            Texture = image;
            initialSourceRectangle = sourceRectangle;
            this.initialOrigin = origin;
            this.initialLayer = layer;
        }
        #endregion

        /// <summary>
        /// Unlike HitTest it ignores Visible, and its far edges are exclusive so the pixel index
        /// stays inside the image.
        /// </summary>
        public bool HitTestAlpha(Vector2 worldPosition, float minAlpha = 0.9f)
        {
            Matrix inverse = this.Transform.InverseWorldTransform;
            Vector2 localPosition = Vector2.Transform(worldPosition, inverse);

            Vector2 spriteSize = Size;
            Vector2 origin = GetOrigin();
            localPosition += new Vector2(origin.X, spriteSize.Y - origin.Y);
            if (localPosition.X < 0 || localPosition.Y < 0 || localPosition.X >= spriteSize.X || localPosition.Y >= spriteSize.Y)
                return false;

            // With a threshold below one alpha step, or with no cache, any point inside the bounds
            // counts as a hit.
            if (minAlpha < 1f / 255f || alphaData == null)
            {
                return true;
            }
            else
            {
	            var source = SourceRectangle.HasValue ? Rectangle.Intersect(SourceRectangle.Value, texture.Bounds) : texture.Bounds;
	            // Scales sprite-local coordinates to image pixels: a 32x16 sprite showing a 64x32
	            // rectangle maps local (8,4) to (16,8).
	            var localImagePos = localPosition / spriteSize * new Vector2(source.Width, source.Height);
	            if (float.IsNaN(localImagePos.X) || float.IsNaN (localImagePos.Y)) 
                {
		            return false;
	            }
	            // Local y grows upward but image rows grow downward, so the row is mirrored: 32 -
	            // 1 - 8 = 23, giving index 16 + 64 * 23 = 1488.
	            localImagePos.Y = source.Height - 1 - localImagePos.Y;
	            var pixelIndex = (int)localImagePos.X + source.Width * (int)localImagePos.Y;
	            if (pixelIndex < 0 || pixelIndex >= alphaData.Length)
                {
		            return false;
	            }
	            var pixel = alphaData [pixelIndex];
	            // Compares on the 0-255 scale; with the default 0.9 a pixel needs alpha of at
	            // least 229.5, so 230.
	            if (pixel < minAlpha * 255) 
                {
		            return false;
	            }
                return true;
            }
        }
    }
}
