/*
 * Shared base for 2D sprites that keeps appearance values in the owner's property store, registers
 * the sprite for rendering and decides each frame whether it is drawn. After load it finds the
 * owner's transform provider and, if Visible, registers either with a composite renderable found
 * on the owner or its parent, or directly with the render manager. The Visible property's change
 * handler later adds or removes that registration, and unload removes it. CullAndLod tests the
 * world-space corners against the camera frustum, then hides sprites whose on-screen size is tiny.
 * Derived classes supply the size, the origin and the three render stages.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game;
using QuaviBex.Collision;
using System.Xml.Serialization;
using QuaviBex.Graphics;
using QuaviBex.Content;

namespace QuaviBex.Game2D
{
    /// <summary>
    /// Base class for 2D sprite rendering components.
    /// </summary>
    public abstract class SpriteComponent : GameComponent2D, IRenderable2D, ICullable2D
    {
        /// <summary>
        /// Filled from the owner's components in AfterLoad unless a derived class set Transform
        /// first.
        /// </summary>
        private ITransformProvider transformProvider;
        /// <summary>
        /// Handle returned by whichever registry holds the sprite; null means not registered, which
        /// OnVisibleChanged relies on to avoid registering twice.
        /// </summary>
        private uint? renderEntry;
        /// <summary>
        /// The composite the sprite was added to, or null when it is registered with the render
        /// manager; RemoveFromRenderList uses it to pick which registry to remove from.
        /// </summary>
        private CompositRenderableComponent composit;

        /// <summary>
        /// Minimum length, in screen pixels, of the sprite's width-height vector for it to stay
        /// visible after culling.
        /// </summary>
        public const float TooSmallThreshold = 4f;
        public const float NearTooSmallThreshold = 6f;

        /// <summary>
        /// The sprite's transform data.
        /// </summary>
        public ITransformProvider Transform { get { return transformProvider; } protected set { transformProvider = value; } }

        /// <summary>
        /// The current sprite size = Size * Transform.WorldScale.
        /// </summary>
        protected Vector2 currentSpriteSize;
        /// <summary>
        /// The size of the sprite in screen pixels.
        /// </summary>
        protected Vector2 currentPixelSize;

        /// <summary>
        /// A flag indicating the sprite is within the camera's view frustrum.
        /// </summary>
        public bool InViewFrustrum { get; set; }

        /// <summary>
        /// Tint the sprite with a color.
        /// </summary>
        public Color TintColor { 
            get { return Owner.GetValue(TintColorPropertyMeta); }
            set { Owner.SetValue(TintColorPropertyMeta, value); }
        }

        /// <summary>
        /// Apply shear horizontally (x) and vertically (y).
        /// </summary>
        public Vector2 Shear { 
            get { return Owner.GetValue(ShearPropertyMeta); }
            set { Owner.SetValue(ShearPropertyMeta, value); }
        }

        /// <summary>
        /// Flip the sprite horizontally.
        /// </summary>
        public bool FlipHorizontally { 
            get { return Owner.GetValue(FlipHorizontallyPropertyMeta); }
            set { Owner.SetValue(FlipHorizontallyPropertyMeta, value); }
        }

        /// <summary>
        /// Flip the sprite vertically.
        /// </summary>
        public bool FlipVertically { 
            get { return Owner.GetValue(FlipVerticallyPropertyMeta); }
            set { Owner.SetValue(FlipVerticallyPropertyMeta, value); }
        }

        /// <summary>
        /// Select a rectangle from the texture.
        /// </summary>
        public Rectangle? SourceRectangle { 
            get { return Owner.GetValue(SourceRectanglePropertyMeta); }
            set { Owner.SetValue(SourceRectanglePropertyMeta, value); }
        }

        /// <summary>
        /// The size of the sprite: the explicitly set size, else the source rectangle's size, else the calculated size.
        /// </summary>
        public Vector2 Size { 
            // Fallback order: an explicitly set size; else the source rectangle after the
            // ValidateSourceRectangle hook; else the derived class's CalculateSize.
            get { return Owner.GetValue(SizePropertyMeta) ?? (SourceRectangle.HasValue ? new Vector2(ValidateSourceRectangle(SourceRectangle.Value).Width, ValidateSourceRectangle(SourceRectangle.Value).Height) : CalculateSize());  }
            set { Owner.SetValue(SizePropertyMeta, value); }
        }

        public virtual bool Visible { 
            get { return Owner.GetValue(VisiblePropertyMeta); }
            set { Owner.SetValue(VisiblePropertyMeta, value); }
        }

        /// <summary>
        /// Invoked just before a visible sprite will be rendered to the screen.
        /// </summary>
        public event EventHandler BeforeRender;

        public int Layer {
            get { return Owner.GetValue(LayerPropertyMeta); }
            set { Owner.SetValue(LayerPropertyMeta, value);  }
        }

        public abstract void PreCull(QuaviBex.Graphics.ISceneCamera2D camera);
        public abstract void PreRender(QuaviBex.Graphics.ISceneCamera2D camera);
        public abstract void Render(QuaviBex.Graphics.ISceneCamera2D camera);

        protected abstract Vector2 CalculateSize();

        public virtual void CullAndLod(QuaviBex.Graphics.ISceneCamera2D camera)
        {
            // The assignment inside the condition stores the frustum result; a sprite outside the
            // frustum keeps its previous currentSpriteSize and currentPixelSize.
            if (InViewFrustrum = camera.ViewFrustrum2D.InFrustrum(GetCornersWorld()))
            {
                var viewport = RenderManager.GraphicsDevice.Viewport;
                var worldExtends = camera.WorldExtends;
                var viewportSize = new Vector2(viewport.Width, viewport.Height);
                // Screen pixels per world unit on each axis; for example, a 1280x720 viewport over
                // world extends of 64x36 gives 20 pixels per unit.
                var pixelsPerWorldUnits = viewportSize / worldExtends;

                // Calc sprite size in pixels
                currentSpriteSize = Size * Transform.WorldScale;
                currentPixelSize = currentSpriteSize * pixelsPerWorldUnits;

                // LOD: Too small?
                if (currentPixelSize.LengthSquared() < TooSmallThreshold * TooSmallThreshold)
                {
                    // The test uses the length of the size vector, not each axis. A 0.1x0.1
                    // world-unit sprite at 20 px/unit is 2x2 pixels, length squared 8 < 16, so it
                    // is hidden even though it lies inside the frustum.
                    InViewFrustrum = false;
                }
            }
        }

        public abstract Vector2 GetOrigin();

        public Vector3 Position { get { return new Vector3(transformProvider.WorldPosition, transformProvider.WorldDepth); } }
        public float Angle { get { return transformProvider.WorldAngle; } }

        /// <summary>
        /// Resolves the transform provider and subscribes to its changes, then registers for
        /// rendering only if Visible; invisible sprites are registered later by OnVisibleChanged.
        /// </summary>
        protected internal override void AfterLoad()
        {
            base.AfterLoad();

            if(transformProvider == null)
            {
                Transform = Owner.Components.FindComponent<ITransformProvider>();
                // Subscribed only when the provider was found here; OnUnload unsubscribes whenever
                // Transform is non-null.
                Transform.WorldTransformChanged += OnWorldTransformChanged;
            }

            if (Visible)
            {
                AddToRenderList();
            }
        }

        private void OnWorldTransformChanged(object sender, EventArgs e)
        {
            InvalidateWorldCorners();
        }

        protected void InvalidateWorldCorners() { }

        /// <summary>
        /// Hook for derived classes to adjust a source rectangle before Size uses it; the base
        /// returns it unchanged.
        /// </summary>
        protected virtual Rectangle ValidateSourceRectangle(Rectangle sourceRectangle)
        {
            return sourceRectangle;
        }

        /// <summary>
        /// Provides the local corners of the bounding box of the sprite (top-left, top-right, bottom-left, bottom-right)
        /// </summary>
        /// <returns>A list of 4 points in local space.</returns>
        protected Vector2[] GetCornersLocal()
        {
            Vector2 size = this.Size;
            Vector2 origin = this.GetOrigin();

            // Local space has y pointing up: the top edge is at origin.Y and the bottom at
            // origin.Y - size.Y, so the origin is measured from the top-left corner. For size
            // 32x16 and origin (16,8) the corners are (-16,8), (16,8), (-16,-8), (16,-8).
            return new Vector2[] { 
                new Vector2(-origin.X, origin.Y), 
                new Vector2(-origin.X + size.X, origin.Y), 
                new Vector2(-origin.X, origin.Y - size.Y), 
                new Vector2(-origin.X + size.X, origin.Y - size.Y) };
        }

        /// <summary>
        /// Provides the world corners of the bounding box of the sprite (top-left, top-right, bottom-left, bottom-right)
        /// </summary>
        /// <returns>A list of 4 points in world space.</returns>
        public Vector2[] GetCornersWorld()
        {
            // Maps the four local corners through the transform provider; CullAndLod feeds these
            // to the frustum test.
            return ITransformProviderEx.TransformPoints(transformProvider, GetCornersLocal());
        }

        /// <summary>
        /// Check if the specified point in world space is within the bounding box of the sprite.
        /// </summary>
        /// <param name="worldPosition"></param>
        /// <returns></returns>
        public virtual bool HitTest(Vector2 worldPosition)
        {
            // Hidden sprites never report a hit.
            if (!this.Visible)
                return false;

            Matrix inverse = this.Transform.InverseWorldTransform;
            Vector2 localPosition = Vector2.Transform(worldPosition, inverse);

            Vector2 spriteSize = Size;
            Vector2 origin = GetOrigin();
            // Shifts the local point so the sprite's bottom-left corner becomes (0,0). With size
            // 32x16 and origin (16,8), local (0,0) becomes (16,8), the centre. Edges count as
            // inside.
            localPosition += new Vector2(origin.X, spriteSize.Y - origin.Y);

            return localPosition.X >= 0 && localPosition.Y >= 0 && localPosition.X <= spriteSize.X && localPosition.Y <= spriteSize.Y;
        }

        protected override void OnLoad()
        {
            base.OnLoad();
        }

        /// <summary>
        /// Unregister the sprite for rendering.
        /// </summary>
        protected override void OnUnload()
        {
            base.OnUnload();

            RemoveFromRenderList();

            if (Transform != null)
            {
                Transform.WorldTransformChanged -= OnWorldTransformChanged;
            }
        }

        private void AddToRenderList()
        {
            // A composite on the owner is preferred over one on the parent. ParentChanged is
            // watched only in the composite case, since a new parent can mean a different
            // composite.
            if ((composit = Owner.Components.FindComponent<CompositRenderableComponent>()) != null ||
                (Owner.Parent != null && (composit = Owner.Parent.Components.FindComponent<CompositRenderableComponent>()) != null))
            {
                renderEntry = composit.Add(this);
                Owner.ParentChanged += OnParentChanged;
            }
            else
            {
                renderEntry = RenderManager.RegisterRenderable(this);
            }
        }

        private void RemoveFromRenderList()
        {
            if (renderEntry != null)
            {
                if (composit != null)
                {
                    composit.Remove(renderEntry.Value);
                }
                else
                {
                    RenderManager.RemoveRenderable(renderEntry.Value);
                }
                // Clearing the entry lets a later AddToRenderList or OnVisibleChanged see the
                // sprite as unregistered.
                renderEntry = null;
            }

            if (composit != null)
            {
                Owner.ParentChanged -= OnParentChanged;
                composit = null;
            }
        }

        /// <summary>
        /// Re-runs the lookup so the sprite moves to the new parent's composite, or to the render
        /// manager if none is found.
        /// </summary>
        private void OnParentChanged(object sender, EventArgs e)
        {
            RemoveFromRenderList();
            AddToRenderList();
        }

        protected void OnBeforeRender(EventArgs e)
        {
            // Copying the delegate before the null check keeps a handler removed between the check
            // and the call from causing a null invocation.
            EventHandler handler = BeforeRender;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Hooks the owner's property store so Size and Visible changes reach this component;
            // Visible changes drive render registration.
            Owner.Properties.Get(SizePropertyMeta).Changed += (s, e) => InvalidateWorldCorners();
            Owner.Properties.Get(VisiblePropertyMeta).Changed += (s, e) => OnVisibleChanged();
        }

        protected void OnVisibleChanged()
        {
            // Before load the change is only recorded in the property; AfterLoad then registers
            // based on the current value.
            if (!IsLoaded)
                return;

            // Checking renderEntry keeps repeated changes to the same value from adding or
            // removing the sprite twice.
            if (!Visible && renderEntry != null)
            {
                RemoveFromRenderList();
            }
            else if (Visible && renderEntry == null)
            {
                AddToRenderList();
            }
        }

        /// <summary>
        /// Property metadata shared by all sprites; the values themselves live on each owner and
        /// are read and written through the wrapper properties above.
        /// </summary>
        public static readonly GamePropertyMetadata<Color> TintColorPropertyMeta = GamePropertyDatabase.CreateProperty<Color>("TintColor", "Appearance", "", Color.White);
        private static readonly GamePropertyMetadata<bool> FlipHorizontallyPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("FlipX", "Appearance", "", false);
        private static readonly GamePropertyMetadata<bool> FlipVerticallyPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("FlipY", "Appearance", "", false);
        public static readonly GamePropertyMetadata<Vector2> ShearPropertyMeta = GamePropertyDatabase.CreateProperty<Vector2>("Shear", "Appearance", "", Vector2.Zero);
        public static readonly GamePropertyMetadata<Vector2> OriginPropertyMeta = GamePropertyDatabase.CreateProperty<Vector2>("Origin", "Appearance", "", Vector2.Zero);
        public static readonly GamePropertyMetadata<Rectangle?> SourceRectanglePropertyMeta = GamePropertyDatabase.CreateProperty<Rectangle?>("SourceRectangle", "Appearance", "", null);

        /// <summary>
        /// Defaults to null so Size falls back to the source rectangle or the calculated size.
        /// </summary>
        public static readonly GamePropertyMetadata<Vector2?> SizePropertyMeta = GamePropertyDatabase.CreateProperty<Vector2?>("Size", "Appearance", "", null);
        public static readonly GamePropertyMetadata<bool> VisiblePropertyMeta = GamePropertyDatabase.CreateProperty<bool>("Visible", "Appearance", "", true);

        public static readonly GamePropertyMetadata<int> LayerPropertyMeta = GamePropertyDatabase.CreateProperty<int>("Layer", "Appearance", "", 0);
    }
}
