/*
 * Shows live debug statistics: average frame time, FPS, active animation count, and renderable
 * counts. OnLoad builds one labelled row per statistic and keeps the value blocks in fields.
 * OnUpdate then rewrites those blocks every frame. Frame time and FPS are averaged over windows of
 * just over half a second, so those two values change only when a window closes.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using QuaviBex.Animation;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View
{
    class DebugPanel : StackPanel
    {
        private readonly IAnimationService animationService;
        private readonly RenderManager2D gameRenderManager;
        private TextBlock frameTimeLabel;
        private TextBlock fpsLabel;
        private TextBlock animations;

        /// <summary>
        /// Time accumulated since the current averaging window began. OnUpdate subtracts 0.5 s from
        /// it when a window closes.
        /// </summary>
        private TimeSpan timeSinceLastTime;
        /// <summary>
        /// Frames counted in the current window. This is the divisor for the average frame time,
        /// and it is reset to zero each time a window closes.
        /// </summary>
        private int framesSinceLastFrameTime;
        private TextBlock renderables;

        public DebugPanel( IAnimationService animationService, RenderManager2D gameRenderManager )
            : base()
        {
            this.animationService = animationService;
            this.gameRenderManager = gameRenderManager;

            Style = "DebugPanel";
            Width = 200;
        }

        protected override void OnLoad()
        {
            base.OnLoad();


            // Rows appear in the order they are created: frame time, FPS, animations, then
            // renderables.
            frameTimeLabel = CreateTextBlock( "Frame time: " );
            fpsLabel = CreateTextBlock( "FPS: " );
            animations = CreateTextBlock( "Animations: " );
            renderables = CreateTextBlock( "Renderables: " );
            renderables.Foreground = Color.LimeGreen;
        }

        /// <summary>
        /// Builds a horizontal row holding a fixed label block and a value block, and appends the
        /// row to this panel. It returns only the value block, so callers update the text without
        /// touching the label. A null initialText shows as empty.
        /// </summary>
        private TextBlock CreateTextBlock( string label, string initialText = null )
        {
            StackPanel panel = new StackPanel{Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Margin = new Vector4(6, 2, 6, 2)};
            TextBlock labelBlock = new TextBlock { Text = label, Padding = new Vector4( 0 ), Margin = new Vector4( 0 ) }, result = new TextBlock{Text = initialText ?? "", Padding = new Vector4(0), Margin = new Vector4(0)};
            panel.VisualChildren.Add(labelBlock);
            panel.VisualChildren.Add(result);
            VisualChildren.Add(panel);
            return result;
        }

        protected override void OnUpdate( GameTime gameTime )
        {
            framesSinceLastFrameTime++;

            this.animations.Text = animationService.ActiveAnimations.ToString(CultureInfo.InvariantCulture);
            this.animations.Foreground = Color.LimeGreen;

            timeSinceLastTime += gameTime.ElapsedGameTime;
            // Worked example: 31 frames totalling 0.51 s give an average of about 0.01645 s. That
            // shows as "16.45ms" and about 60.78 FPS, which stays green.
            if ( timeSinceLastTime.TotalSeconds > 0.5 )
            {
                var frameTimeColor = Color.LimeGreen;

                var avgFrameTime = timeSinceLastTime.TotalSeconds / framesSinceLastFrameTime;
                var fps = (1 / avgFrameTime);

                if(fps > 20 && fps < 30)
                    frameTimeColor = Color.Yellow;
                else if(fps < 20)
                    frameTimeColor = Color.Red;
                
                frameTimeLabel.Text = string.Format("{0:N2}ms", avgFrameTime * 1000);
                fpsLabel.Text = string.Format("{0:N2}", 1 / avgFrameTime);
                frameTimeLabel.Foreground = fpsLabel.Foreground = frameTimeColor;

                framesSinceLastFrameTime = 0;
                // Only 0.5 s is removed, so any time past the threshold carries into the next
                // window.
                timeSinceLastTime -= TimeSpan.FromSeconds(0.5);
            }

            // Shows as "total (visible)", for example "120 (45)".
            renderables.Text = gameRenderManager.RenderableCount + " (" + gameRenderManager.VisibleCount + ")";

            base.OnUpdate( gameTime );
        }
    }
}
