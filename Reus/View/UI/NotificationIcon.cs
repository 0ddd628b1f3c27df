/*
 * Draws a notification icon stretched to the control's bounds, with an optional tinted overlay on
 * top whose strength is set by OverlayOpacity. OnLoad loads both textures through swappable asset
 * handles, and it must run before measuring or rendering, because both read the loaded assets.
 * Rendering first folds the control's own transform and opacity into the context, then draws.
 */
namespace Reus.View.UI
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    using QuaviBex.Content;
    using QuaviBex.UI;
    using QuaviBex.UI.Controls;

    public class NotificationIcon : UIControl
    {
        private readonly string iconName;

        private AssetHandle<Texture2D> iconTexture;
        private AssetHandle<Texture2D> iconOverlay;

        public float OverlayOpacity { get; set; }

        public Color OverlayColor { get; set; }

        public NotificationIcon(string iconName)
        {
            this.iconName = iconName;
            this.OverlayColor = new Color(255, 201, 14);
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            var contentManager = this.Environment.Services.GetService<ReferencedContentManager>();
            this.iconTexture = contentManager.LoadSwapable<Texture2D>(this.iconName);
            this.iconOverlay = contentManager.LoadSwapable<Texture2D>("Textures/MessageIcons/mouseover");
        }

        protected override void OnRender(RenderContext context)
        {
            context.RenderTransform *= this.RenderTransform;
            context.Opacity *= this.Opacity;

            RenderTransform transform = context.RenderTransform;

            transform.Draw(
                this.Screen.Renderer.SpriteBatch,
                this.iconTexture.Asset,
                this.ActualBounds,
                null,
                Color.White * context.Opacity);

            // The overlay is drawn only when OverlayOpacity is positive, and after the icon so it
            // lies on top. Its alpha is the context opacity times OverlayOpacity, so 0.8 and 0.5
            // give 0.4.
            if (this.OverlayOpacity > 0)
            {
                transform.Draw(
                    this.Screen.Renderer.SpriteBatch,
                    this.iconOverlay.Asset,
                    this.ActualBounds,
                    null,
                    this.OverlayColor * context.Opacity * this.OverlayOpacity);
            }
        }

        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            // The desired size is the texture size clamped on each axis to the space offered; a
            // 64x128 texture offered 100x100 yields 64x100.
            return new Vector2(System.Math.Min(availableSize.X, this.iconTexture.Asset.Width), System.Math.Min(availableSize.Y, this.iconTexture.Asset.Height));
        }
    }
}
