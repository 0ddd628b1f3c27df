/*
 * Draws a tree of themed UI controls through a shared SpriteBatch. Render is the entry point for
 * each control: it folds the control's opacity and render transform into the caller's
 * RenderContext and picks a state from the control's theme style. It then fills the background and
 * hands off to a render callback found by style name, and restores the context before returning.
 * Callbacks draw the state's theme images under and over their own content, render children
 * through their Render method, and end and restart the batch whenever they change the scissor
 * rectangle for clipping. Fonts are rebuilt from the theme whenever the screen's UIScale differs
 * from the scale they were built at, and control templates are cached per style name until the
 * theme is replaced or reloaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Content;
using QuaviBex.Extensions;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.UI.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace QuaviBex.UI.Rendering
{
    /// <summary>
    /// Theme, font and template caches, the batch-open flag and the caret blink state all live on
    /// the instance, so every callback and every control it renders shares them. Screen must be
    /// assigned before any text is drawn, because GetFont and the text transforms read
    /// screen.UIScale.
    /// </summary>
    public class UIRenderer : IUIRenderer, IDisposable
    {
        /// <summary>
        /// Seconds the caret stays visible at the start of each 0.8-second blink cycle in
        /// IsCaretVisible; from 0.4 to 0.8 seconds it is hidden.
        /// </summary>
        private const float CaretBlinkTime = 0.4f;

        private Theme theme;
        private AssetHandle<Theme> themeAsset;
        private Font.Font defaultFont;

        /// <summary>
        /// Cache from style name to the template built by GetControlTemplate; InitializeTheme
        /// clears it so templates are rebuilt from the new theme.
        /// </summary>
        private readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        /// <summary>
        /// Fonts keyed by theme font name, rasterised at the current UIScale by InitializeFonts and
        /// replaced in full whenever the scale changes.
        /// </summary>
        private readonly Dictionary<string, Font.Font> fonts = new Dictionary<string, Font.Font>();
        /// <summary>
        /// Started at construction and restarted whenever the caret moves or a blink cycle
        /// completes.
        /// </summary>
        private readonly Stopwatch caretTimer = Stopwatch.StartNew();

        /// <summary>
        /// True between the SpriteBatch.Begin issued by BeginBatch and the End issued by EndBatch;
        /// it lets both methods be called repeatedly without nesting Begin calls.
        /// </summary>
        private bool batchActive;

        /// <summary>
        /// Created and disposed by this class; its ScissorTestEnable is what makes changes to
        /// GraphicsDevice.ScissorRectangle clip the sprites drawn afterwards.
        /// </summary>
        private RasterizerState rasterizerState;
        private BlendState blendState;
        private DepthStencilState depthStencilState;

        private UIScreen screen;
        /// <summary>
        /// UIScale the fonts were last built at; 0 makes the next GetFont rebuild them, which
        /// InitializeTheme relies on.
        /// </summary>
        private float currentFontScale;

        /// <summary>
        /// Caret position seen by the previous IsCaretVisible call, compared against to detect
        /// caret movement.
        /// </summary>
        private Vector2 lastCaretPosition;

        private Texture2D whiteTexture;

        public UIScreen Screen { get => screen; set => screen = value; }

        public Texture2D WhiteTexture
        {
            get
            {
                // Built on first use, so GraphicsDevice must already be set; a 1x1 white texel
                // stretched to any rectangle and tinted gives the solid fills used for
                // backgrounds, text selections and the caret.
                if (whiteTexture == null)
                {
                    whiteTexture = new Texture2D(GraphicsDevice, 1, 1);
                    whiteTexture.SetData(new Color[] { Color.White });
                }

                return whiteTexture;
            }
        }

        public Theme Theme
        {
            get => theme;
            // Assigning a theme directly detaches any asset handle first, so a later reload of
            // that asset cannot overwrite it. A non-null theme clears the templates and forces a
            // font rebuild; assigning null leaves those caches as they were.
            set
            {
                if (themeAsset != null)
                {
                    themeAsset.Changed -= OnThemeAssetChanged;
                    themeAsset = null;
                }

                theme = value;

                if (theme != null)
                {
                    InitializeTheme();
                }
            }
        }

        public AssetHandle<Theme> ThemeAsset
        {
            get => themeAsset;
            // Unsubscribing the previous handle first means only the current handle drives
            // reloads. A non-null handle's asset becomes the theme immediately; setting null only
            // unsubscribes and keeps the current theme.
            set
            {
                if (themeAsset != null)
                {
                    themeAsset.Changed -= OnThemeAssetChanged;
                }

                themeAsset = value;

                if (themeAsset != null)
                {
                    themeAsset.Changed += OnThemeAssetChanged;
                    theme = themeAsset.Asset;
                    InitializeTheme();
                }
            }
        }

        /// <summary>
        /// Maps a style name to its drawing routine. GetRenderCallback searches it by each name up
        /// the style's inheritance chain, then by the control's Style string, so callers can
        /// register routines for their own style names.
        /// </summary>
        public Dictionary<string, Action<UIRenderContext>> RenderCallbacks { get; private set; }

        /// <summary>
        /// Raised each time the theme is set or reloaded, after the template cache is cleared, so
        /// holders of templates from GetControlTemplate know to fetch them again.
        /// </summary>
        public event EventHandler ControlTemplatesChanged;

        public GraphicsDevice GraphicsDevice { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        /// <summary>
        /// Passed to SpriteBatch.Begin; a change takes effect only at the next BeginBatch after the
        /// batch has been ended.
        /// </summary>
        protected Effect EffectOverride { get; set; }

        public UIRenderer(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            // The SpriteBatch comes from the global singleton; Dispose does not dispose it.
            SpriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;

            templates = new Dictionary<string, GameObject>();

            // Alpha blending with no depth test; CullMode.None below keeps quads drawn even when a
            // render transform flips their winding.
            blendState = BlendState.AlphaBlend;
            depthStencilState = DepthStencilState.None;
            rasterizerState = new RasterizerState()
            {
                CullMode = CullMode.None,
                DepthBias = 0,
                FillMode = FillMode.Solid,
                MultiSampleAntiAlias = true,
                SlopeScaleDepthBias = 0,
                ScissorTestEnable = true
            };

            RenderCallbacks = new Dictionary<string, Action<UIRenderContext>>();

            // Runs after RenderCallbacks exists so subclasses overriding this method can add to it
            // or replace entries.
            InitializeDefaultRenderCallbacks();
        }

        public UIRenderer(GraphicsDevice graphicsDevice, Theme theme)
            : this(graphicsDevice)
        {
            // The theme is assigned only after the main constructor has set GraphicsDevice and the
            // callback table.
            Theme = theme;
        }

        public UIRenderer(GraphicsDevice graphicsDevice, AssetHandle<Theme> theme)
            : this(graphicsDevice)
        {
            ThemeAsset = theme;
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so an override that calls this method must not
        /// register these names itself beforehand. Note the "RichTextBlock" name maps to
        /// RenderRichTextBox.
        /// </summary>
        protected virtual void InitializeDefaultRenderCallbacks()
        {
            RenderCallbacks.Add("TextBlock", RenderTextBlock);
            RenderCallbacks.Add("Slider", RenderSlider);
            RenderCallbacks.Add("ProgressBar", RenderProgressBar);
            RenderCallbacks.Add("TextBox", RenderTextBox);
            RenderCallbacks.Add("RichTextBlock", RenderRichTextBox);
            RenderCallbacks.Add("Image", RenderImage);
            RenderCallbacks.Add("ContentControl", RenderContentControl);
            RenderCallbacks.Add("ScaleImage", RenderScaleImage);
        }

        /// <summary>
        /// Without a content control, content or ClipContent this is plain RenderUIControl.
        /// Otherwise only Content is drawn under a scissor narrowed to ContentBounds; the other
        /// children and the overlays are drawn after the old scissor is back, so they are not
        /// clipped.
        /// </summary>
        private void RenderContentControl(UIRenderContext context)
        {
            var control = context.Control as ContentControl;

            if (control == null || control.Content == null || control.ClipContent == false)
            {
                RenderUIControl(context);
            }
            else
            {
                RenderImages(context, false);

                // Deferred sprites are sent to the GPU at End with whatever scissor is then set,
                // so the batch is flushed before the clip changes and again before it is restored;
                // without this, queued sprites would take the wrong clip.
                EndBatch();
                var current = GraphicsDevice.ScissorRectangle;
                var rect = context.RenderTransform.Transform(control.ContentBounds).ToRectangle();

                // Intersecting with the current scissor keeps an ancestor's clip in force: a
                // current clip of (0,0,800,600) and content bounds of (700,500,200,200) give
                // (700,500,100,100).
                GraphicsDevice.ScissorRectangle = Rectangle.Intersect(rect, current);

                BeginBatch();

                control.Content.Render(context.ControlContext);

                EndBatch();
                GraphicsDevice.ScissorRectangle = current;
                BeginBatch();

                // Content was already drawn inside the clip and is skipped here so it is not drawn
                // twice.
                foreach (UIControl child in control.Children)
                {
                    if (child != control.Content)
                        child.Render(context.ControlContext);
                }

                RenderImages(context, true);
            }
        }

        /// <summary>
        /// Default callback and final fallback: non-overlay images, then children in order, then
        /// overlay images, so overlays cover the children.
        /// </summary>
        private void RenderUIControl(UIRenderContext context)
        {
            RenderImages(context, false);

            foreach (UIControl child in context.Control.Children)
            {
                child.Render(context.ControlContext);
            }

            RenderImages(context, true);
        }

        /// <summary>
        /// Draws VisualText from the rounded top-left of the content bounds, optionally clipped to
        /// those bounds, with the drop shadow drawn before the text so the text covers it.
        /// </summary>
        private void RenderTextBlock(UIRenderContext context)
        {
            RenderImages(context, false);

            if (context.Control is TextBlock control && control.VisualText.Length > 0)
            {
                var contentBoundsRounded = GetContentBoundsRounded(control);

                var oldClip = GraphicsDevice.ScissorRectangle;
                if (control.VisualClip)
                {
                    EndBatch();
                    // The viewport origin is added to the transformed bounds before they become
                    // the scissor, so the clip lines up when the viewport does not start at the
                    // origin.
                    var newClip = context.RenderTransform.Transform(contentBoundsRounded).ToRectangle();
                    newClip.X += GraphicsDevice.Viewport.X;
                    newClip.Y += GraphicsDevice.Viewport.Y;
                    GraphicsDevice.ScissorRectangle = Rectangle.Intersect(newClip, oldClip);
                    BeginBatch();
                }

                var position = new Vector2(contentBoundsRounded.X, contentBoundsRounded.Top);
                var font = GetFont(control.Font);

                // Appends a transform anchored at the control's transformed position with a scale
                // of 1/UIScale. Fonts are rasterised at Size * UIScale pixels in InitializeFonts,
                // so this brings glyphs back to layout size: at UIScale 2 a 12-size font is built
                // at 24 px and drawn 12 units tall.
                var textRenderTransform = context.RenderTransform * new RenderTransform(context.RenderTransform.TransformPoint(new Vector2(control.ActualX, control.ActualY)), control.ActualWidth * context.RenderTransform.Scale.X, control.ActualHeight * context.RenderTransform.Scale.Y, Vector2.Zero, new Vector2(1.0f / screen.UIScale), 0.0f);

                // The shadow is black at 70% alpha times the context opacity, offset by
                // DropShadowOffset from the text position.
                if (control.DrawDropShadow)
                    textRenderTransform.DrawString(SpriteBatch, font, control.VisualText.ToString(), position + control.DropShadowOffset, Color.Black * 0.7f * context.Opacity);

                textRenderTransform.DrawString(SpriteBatch, font, control.VisualText.ToString(), position, context.ForeColor);

                // Restores the ancestor's clip with the same flush-before-change order used when
                // it was narrowed.
                if (control.VisualClip)
                {
                    EndBatch();
                    GraphicsDevice.ScissorRectangle = oldClip;
                    BeginBatch();
                }
            }

            foreach (UIControl child in context.Control.Children)
            {
                child.Render(context.ControlContext);
            }

            RenderImages(context, true);
        }

        /// <summary>
        /// The state image named "Indicator" is set aside and drawn as the filled part of the
        /// track; every other non-overlay image is drawn over the full rounded bounds.
        /// </summary>
        private void RenderSlider(UIRenderContext context)
        {
            ThemeImage indicator = null;

            if (context.State != null)
            {
                foreach (var image in context.State.Images)
                {
                    if (image.Name == "Indicator")
                        indicator = image;
                    else if (!image.IsOverlay)
                        RenderImage(context.RenderTransform, GetActualBoundsRounded(context.Control), image, context.Opacity);
                }
            }

            var control = context.Control as Slider;

            if (indicator != null && control != null)
            {
                var bounds = GetContentBoundsRounded(control);
                // The fill width is the fraction (Value - Minimum)/(Maximum - Minimum) of the
                // content width, truncated: a value halfway through the range on a 200-wide track
                // fills 100. A Value at or below Minimum gives a width of 0 or less, and the check
                // below then skips the draw.
                bounds.Width = (int)(((control.Value - control.Minimum) / (control.Maximum - control.Minimum)) * bounds.Width);

                if (bounds.Width > 0 && bounds.Height > 0)
                {
                    RenderImage(context.RenderTransform, bounds, indicator, context.Opacity);
                }
            }

            foreach (UIControl child in context.Control.Children)
            {
                child.Render(context.ControlContext);
            }

            RenderImages(context, true);
        }

        /// <summary>
        /// Every "Indicator" image in the state is drawn as the bar's fill; other non-overlay
        /// images fill the whole control, and overlays come after the children.
        /// </summary>
        private void RenderProgressBar(UIRenderContext context)
        {
            var control = context.Control;
            var state = context.State;
            var progressbar = control as ProgressBar;

            if (state != null)
            {
                foreach (var image in state.Images)
                {
                    if (image.Name == "Indicator" && progressbar != null)
                    {
                        var bounds = GetContentBoundsRounded(progressbar);

                        // A determinate bar fills from the left by the value's fraction of the
                        // range, as in RenderSlider.
                        if (progressbar.IsIndeterminate == false)
                        {
                            bounds.Width = (int)(((progressbar.Value - progressbar.Minimum) / (progressbar.Maximum - progressbar.Minimum)) * bounds.Width);
                        }
                        else
                        {
                            // An indeterminate bar draws a block a quarter of the width whose
                            // centre travels across three quarters of it. For width 200 the block
                            // is 50 wide and its left edge moves from X (Value at Minimum) to
                            // X+150 (Value at Maximum), ending flush with the right edge.
                            var width = bounds.Width / 4.0f;
                            var travel = width * 3.0f;
                            var x = bounds.X + (width / 2.0f) + ((progressbar.Value - progressbar.Minimum) / (progressbar.Maximum - progressbar.Minimum)) * travel;
                            bounds.X = (int)(x - width / 2.0f);
                            bounds.Width = (int)width;
                        }

                        if (bounds.Width > 0 && bounds.Height > 0)
                        {
                            RenderImage(context.RenderTransform, bounds, image, context.Opacity);
                        }
                    }
                    else if (!image.IsOverlay)
                        RenderImage(context.RenderTransform, GetActualBoundsRounded(control), image, context.Opacity);
                }
            }

            foreach (UIControl child in context.Control.Children)
            {
                child.Render(context.ControlContext);
            }

            RenderImages(context, true);
        }

        /// <summary>
        /// Draws the Image control's texture stretched to its unrounded content bounds, tinted by
        /// ForeColor times Opacity, between the state's underlay and overlay images.
        /// </summary>
        private void RenderImage(UIRenderContext context)
        {
            RenderImages(context, false);

            var control = context.Control as Image;

            if (control != null && control.Texture != null)
            {
                context.RenderTransform.Draw(SpriteBatch, control.Texture, GetContentBounds(control), control.SourceRectangle, context.ForeColor * context.Opacity);
            }

            foreach (UIControl child in context.Control.Children)
            {
                child.Render(context.ControlContext);
            }

            RenderImages(context, true);
        }

        /// <summary>
        /// Always clips to the control's VisualClip. While focused it draws the selection boxes, or
        /// the blinking caret when nothing is selected; the scrolled text is drawn between them.
        /// </summary>
        private void RenderTextBox(UIRenderContext context)
        {
            RenderImages(context, false);

            if (context.Control is TextBox control)
            {
                var contentBoundsRounded = GetContentBoundsRounded(control);

                var oldClip = GraphicsDevice.ScissorRectangle;

                EndBatch();
                // Unlike RenderTextBlock, the clip here comes from the control's VisualClip
                // rectangle rather than from its content bounds, with the same viewport offset
                // added.
                var newClip = context.RenderTransform.Transform(control.VisualClip).ToRectangle();
                newClip.X += GraphicsDevice.Viewport.X;
                newClip.Y += GraphicsDevice.Viewport.Y;
                GraphicsDevice.ScissorRectangle = Rectangle.Intersect(newClip, oldClip);
                BeginBatch();

                var textRenderTransform = context.RenderTransform * new RenderTransform(context.RenderTransform.TransformPoint(new Vector2(control.ActualX, control.ActualY)), control.ActualWidth * context.RenderTransform.Scale.X, control.ActualHeight * context.RenderTransform.Scale.Y, Vector2.Zero, new Vector2(1.0f / screen.UIScale), 0.0f);

                var hasSelection = control.VisualSelectionBounds.Count > 0;
                var focused = control.IsFocused;

                if (hasSelection && focused)
                {
                    // The selection colour's alpha is scaled by the opacity, then converted to the
                    // premultiplied form that the AlphaBlend state expects.
                    var selectionColor = Color.FromNonPremultiplied(control.SelectionColor.ToVector4() * new Vector4(1.0f, 1.0f, 1.0f, context.Opacity));

                    foreach (var selectionBounds in control.VisualSelectionBounds)
                    {
                        var adjustedBounds = selectionBounds;
                        // Each selection box is at least 4 units wide, so a zero-width or very
                        // narrow selected span still shows.
                        adjustedBounds.Width = Math.Max(adjustedBounds.Width, 4);

                        context.RenderTransform.Draw(SpriteBatch, WhiteTexture, adjustedBounds, null, selectionColor);
                    }
                }

                var position = new Vector2(contentBoundsRounded.X, contentBoundsRounded.Y);

                // VisualOffset is a horizontal scroll for single-line boxes and a vertical one for
                // multiline boxes; subtracting it shifts the text left or up so the scrolled-to
                // part sits inside the clip.
                if (!control.IsMultiline)
                    position.X -= control.VisualOffset;
                else
                    position.Y -= control.VisualOffset;

                var font = GetFont(control.Font);
                var foreground = context.ForeColor;

                textRenderTransform.DrawString(SpriteBatch, font, control.VisualText.ToString(), position, foreground);

                if (hasSelection == false && focused)
                {
                    // A NaN caret is not drawn and does not reach IsCaretVisible, so the blink
                    // timer is not touched for it.
                    if (control.VisualCaret.IsNaN() == false && IsCaretVisible(control.VisualCaret))
                    {
                        // The caret is 2 units wide and one line tall; LineHeight is in pixels of
                        // the font built at UIScale, so it is divided by UIScale to get layout
                        // units. It is drawn with the control transform, not the text transform.
                        var caretRect = new RectangleF(control.VisualCaret.X, control.VisualCaret.Y, 2, font.LineHeight / Screen.UIScale);

                        context.RenderTransform.Draw(SpriteBatch, WhiteTexture, caretRect, null, foreground);
                    }
                }

                EndBatch();
                // The scissor is put back only after the batch holding this box's sprites has been
                // flushed with the narrowed clip.
                GraphicsDevice.ScissorRectangle = oldClip;
                BeginBatch();
            }

            foreach (UIControl child in context.Control.Children)
            {
                child.Render(context.ControlContext);
            }

            RenderImages(context, true);
        }

        /// <summary>
        /// Fits the source rectangle inside the padded area while keeping its aspect ratio, and
        /// centres it on both axes.
        /// </summary>
        private void RenderScaleImage(UIRenderContext context)
        {
            RenderImages(context, false);

            if (context.Control is ScaleImage control && control.Texture != null)
            {
                var sourceRect = control.SourceRectangle ?? new Rectangle(0, 0, control.Texture.Width, control.Texture.Height);
                var padding = control.Padding;
                var availableSize = new Vector2(control.ActualWidth - padding.X - padding.Z, control.ActualHeight - padding.Y - padding.W);

                var imageRatio = availableSize / new Vector2(sourceRect.Width, sourceRect.Height);
                // The smaller of the two axis ratios is used so the whole image fits: a 200x100
                // area and a 400x100 source give ratios 0.5 and 1, so scale 0.5, a 200x50 image
                // and 25 units of space above and below.
                var scale = Math.Min(imageRatio.X, imageRatio.Y);

                if (control.AllowMagnification == false)
                    scale = Math.Min(scale, 1.0f);

                var imageSize = new Vector2(sourceRect.Width, sourceRect.Height) * scale;

                // Has no effect when the batch is already open, as it is when called from Render.
                BeginBatch();

                context.RenderTransform.Draw(SpriteBatch, control.Texture, new RectangleF(
                    control.ActualX + padding.X + (availableSize.X - imageSize.X) * 0.5f,
                    control.ActualY + padding.Y + (availableSize.Y - imageSize.Y) * 0.5f,
                    imageSize.X, imageSize.Y), sourceRect, context.ForeColor * context.Opacity);
            }
            RenderImages(context, true);
        }

        /// <summary>
        /// Lays out each wrapped line in two passes: the first measures element widths to find x
        /// positions and the total line width for alignment, the second draws text and inline
        /// images at those positions on a shared baseline.
        /// </summary>
        private void RenderRichTextBox(UIRenderContext context)
        {
            RenderImages(context, false);

            if (context.Control is RichTextBlock control && control.WrappedElements != null)
            {
                var contentBoundsRounded = GetContentBoundsRounded(control);
                var foreground = context.ForeColor;

                var position = new Vector2(contentBoundsRounded.X, contentBoundsRounded.Y);
                var cursor = position;

                var font = GetFont(control.Font);

                foreach (var line in control.WrappedElements)
                {
                    // s is the control screen's UIScale; font metrics are in pixels of fonts built
                    // at that scale, so dividing by s gives layout units.
                    var s = control.Screen.UIScale;

                    // Each element is paired with the merge of the theme tags it names; GetTag
                    // turns unknown tag names into a default tag instead of failing.
                    var lineElements = line.Select(e => new KeyValuePair<RichTextBlock.TextElement, ThemeTextTag>(e, ThemeTextTag.Merge(e.Tags.Select(GetTag))))
                            .ToArray();

                    var lineHeightTop = 0f;
                    var lineHeightBottom = 0f;

                    // A tag's non-empty Font overrides the control's font for that element.
                    foreach (var f in lineElements.Select(elem => string.IsNullOrEmpty(elem.Value.Font) ? font : GetFont(elem.Value.Font)))
                    {
                        // The line's top is the tallest ascent and its bottom the deepest descent
                        // plus leading, so mixed font sizes share one baseline at lineHeightTop.
                        // Descent is negated to make it a positive distance below the baseline.
                        lineHeightTop = Math.Max(lineHeightTop, f.Ascent / s);
                        lineHeightBottom = Math.Max(lineHeightBottom, (-f.Descent + f.Leading) / s);
                    }

                    // Rounded up to whole units: a top of 10.2, a bottom of 3.1 and no extra
                    // spacing give a line height of 14.
                    var lineHeight = (float)Math.Ceiling(lineHeightTop + lineHeightBottom + control.LineSpacingExtra * s);

                    var elementXPositions = new float[lineElements.Length];
                    var previousCharacter = '\0';
                    var lineWidth = 0.0f;
                    for (var i = 0; i < lineElements.Length; i++)
                    {
                        var element = lineElements[i];
                        var elementFont = string.IsNullOrEmpty(element.Value.Font) ? font : GetFont(element.Value.Font);

                        if (element.Key.ElementType == RichTextBlock.TextElementType.Text)
                        {
                            var color = element.Value.Color != null ? Color.FromNonPremultiplied(element.Value.Color.Value.ToVector4() * new Vector4(1.0f, 1.0f, 1.0f, context.Opacity)) : foreground;

                            // Round to pixel so that following text doesn't accumulate glyph offsets
                            elementXPositions[i] = (float)Math.Round(lineWidth);
                            // The preceding text element's last character is passed along so
                            // measuring continues from it across element boundaries; an image
                            // element resets it to '\0'.
                            lineWidth += elementFont.MeasureWidth(element.Key.Text, previousCharacter) / s;
                            previousCharacter = element.Key.Text[element.Key.Text.Length - 1];
                        }
                        else
                        {
                            // An image element takes up space only once it has a CachedTexture;
                            // without one it contributes no width here and is not drawn in the
                            // second pass.
                            if (element.Key.CachedTexture != null)
                            {
                                var texture = element.Key.CachedTexture ?? (element.Key.CachedTexture = GetTexture(element.Key.Text));
                                // The default image height is the control font's full line height
                                // in layout units, and any height is capped at the texture's
                                // height so images are never enlarged. Width follows the aspect
                                // ratio: a 64x32 texture at height 16 is 32 wide.
                                var defaultSize = (font.Ascent - font.Descent + font.Leading) / s;
                                var size = element.Key.Size > 0 ? element.Key.Size : defaultSize;
                                if (size > texture.Height)
                                    size = texture.Height;
                                var aspectRatio = (float)texture.Width / (float)texture.Height;
                                var height = size;
                                var width = height * aspectRatio;

                                elementXPositions[i] = lineWidth;
                                lineWidth += width;
                            }
                            previousCharacter = '\0';
                        }
                    }

                    var indent = 0.0f;
                    // The indent places the leftover width: in 300 units of content with a
                    // 200-unit line, Right indents by 100 and Center by 50. Any other alignment
                    // value throws.
                    switch (control.TextAlignment)
                    {
                        case TextAlignment.Left:
                            indent = 0;
                            break;
                        case TextAlignment.Right:
                            indent = contentBoundsRounded.Width - lineWidth;
                            break;
                        case TextAlignment.Center:
                            indent = (contentBoundsRounded.Width - lineWidth) / 2.0f;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Apply indent and origin offset
                    for (var i = 0; i < elementXPositions.Length; i++)
                    {
                        // After this loop the positions are absolute layout x values rather than
                        // offsets within the line.
                        elementXPositions[i] += indent + position.X;
                    }

                    for (var i = 0; i < lineElements.Length; i++)
                    {
                        var element = lineElements[i];
                        var elementFont = string.IsNullOrEmpty(element.Value.Font) ? font : GetFont(element.Value.Font);

                        if (element.Key.ElementType == RichTextBlock.TextElementType.Text)
                        {
                            var color = element.Value.Color != null ? Color.FromNonPremultiplied(element.Value.Color.Value.ToVector4() * new Vector4(1.0f, 1.0f, 1.0f, context.Opacity)) : foreground;
                            // Moves each text element down so its own ascent ends at the line's
                            // shared baseline: with a line top of 12 and an element ascent of 9,
                            // the element starts 3 units lower.
                            var localY = lineHeightTop - elementFont.Ascent / s;

                            // As in RenderTextBlock, a 1/UIScale transform anchored at this
                            // element's start brings glyphs from the UIScale-sized font back to
                            // layout size.
                            var defaultTextRenderTransform = context.RenderTransform * new RenderTransform(context.RenderTransform.TransformPoint(new Vector2(elementXPositions[i], cursor.Y)), control.ActualWidth * context.RenderTransform.Scale.X, control.ActualHeight * context.RenderTransform.Scale.Y, new Vector2(0.0f, 0.0f), new Vector2(1.0f / screen.UIScale), 0.0f);

                            defaultTextRenderTransform.DrawString(SpriteBatch, elementFont, element.Key.Text, new Vector2(elementXPositions[i], cursor.Y) + new Vector2(0.0f, localY), color, previousCharacter);

                            previousCharacter = element.Key.Text[element.Key.Text.Length - 1];
                        }
                        else
                        {
                            if (element.Key.CachedTexture != null)
                            {
                                var texture = element.Key.CachedTexture;
                                var defaultSize = (font.Ascent - font.Descent + font.Leading) / s;
                                var size = element.Key.Size > 0 ? element.Key.Size : defaultSize;
                                if (size > texture.Height)
                                    size = texture.Height;
                                var aspectRatio = (float)texture.Width / (float)texture.Height;
                                var height = size;
                                var width = height * aspectRatio;

                                // Centres the image vertically in the control font's default line
                                // height: a default of 20 and an image height of 16 put it 2 units
                                // down.
                                var lineOffset = (defaultSize - height) / 2;

                                // Inline images are tinted only by opacity; tag colours apply to
                                // text alone.
                                context.RenderTransform.Draw(SpriteBatch, texture, new RectangleF(elementXPositions[i], cursor.Y + lineOffset, width, height), null, Color.White * context.Opacity);
                            }
                            previousCharacter = '\0';
                        }
                    }

                    cursor.X = position.X;
                    // Moves the cursor down one line; lineHeight was already rounded up, so lines
                    // stay on whole units.
                    cursor.Y += (float)Math.Ceiling(lineHeight);
                }
            }

            foreach (UIControl child in context.Control.Children)
            {
                child.Render(context.ControlContext);
            }

            RenderImages(context, true);
        }

        /// <summary>
        /// Any caret movement restarts the blink and shows the caret at once. Otherwise it is
        /// visible for the first 0.4 s of each 0.8 s cycle: at 0.3 s it shows, at 0.6 s it is
        /// hidden, and at 0.85 s it shows while the timer restarts.
        /// </summary>
        private bool IsCaretVisible(Vector2 caretPosition)
        {
            if (caretPosition != lastCaretPosition)
            {
                caretTimer.Reset();
                caretTimer.Start();
                lastCaretPosition = caretPosition;
                return true;
            }

            lastCaretPosition = caretPosition;

            var elapsed = (float)caretTimer.Elapsed.TotalSeconds;

            if (elapsed > 0.8f)
            {
                caretTimer.Reset();
                caretTimer.Start();
            }

            return elapsed < CaretBlinkTime || elapsed > 0.8f;
        }

        /// <summary>
        /// Draws the current state's images whose IsOverlay matches drawOverlays over the control's
        /// rounded full bounds; callbacks call it with false before their content and with true
        /// after, and a control with no state draws none.
        /// </summary>
        protected void RenderImages(UIRenderContext context, bool drawOverlays)
        {
            if (context.State == null)
                return;

            var bounds = GetActualBoundsRounded(context.Control);

            foreach (var image in context.State.Images)
            {
                if (image.IsOverlay != drawOverlays)
                    continue;

                RenderImage(context.RenderTransform, bounds, image, context.Opacity);
            }
        }

        /// <summary>
        /// Draws one theme image inside bounds shrunk by its margins. Margin X, Y, Z and W are the
        /// left, top, right and bottom insets: bounds (10,10,100,40) with margins (2,3,4,5) become
        /// (12,13,94,32).
        /// </summary>
        protected void RenderImage(RenderTransform transform, RectangleF bounds, ThemeImage image, float opacity)
        {
            if (image == null)
                return;

            var texture = image.Texture;
            var margins = image.Margin;

            var boundsWithMargins = bounds;
            boundsWithMargins.X += (int)margins.X;
            boundsWithMargins.Y += (int)margins.Y;
            boundsWithMargins.Width = (int)(boundsWithMargins.Width - margins.X - margins.Z);
            boundsWithMargins.Height = (int)(boundsWithMargins.Height - margins.Y - margins.W);

            // The image colour's alpha is scaled by the opacity, then premultiplied for
            // AlphaBlend.
            var color = image.Color.ToVector4();
            color.W = color.W * opacity;
            var fixedColor = Color.FromNonPremultiplied(color);

            // If either axis is Stretch, the image is drawn as nine slices using Border as the
            // left, top, right and bottom slice sizes. An axis that is not stretched snaps to the
            // source's size on that axis and is aligned by the switches below.
            if (image.HorizontalAlignment == HorizontalAlignment.Stretch || image.VerticalAlignment == VerticalAlignment.Stretch)
            {
                var sourceRect = image.SourceRectangle;

                var left = (int)image.Border.X;
                var top = (int)image.Border.Y;
                var right = (int)image.Border.Z;
                var bottom = (int)image.Border.W;

                // On a non-stretched horizontal axis, the whole source width goes to one edge
                // column and the other edge becomes 0, so the middle column is zero wide and the
                // image is not scaled horizontally. Stretch matches no case and keeps the Border
                // widths.
                switch (image.HorizontalAlignment)
                {
                    case HorizontalAlignment.Center:
                    {
                        boundsWithMargins.X = (int)Math.Floor(boundsWithMargins.X + boundsWithMargins.Width / 2.0f - sourceRect.Width / 2.0f);
                        boundsWithMargins.Width = sourceRect.Width;
                        left = sourceRect.Width;
                        right = 0;
                        break;
                    }
                    case HorizontalAlignment.Left:
                        boundsWithMargins.Width = sourceRect.Width;
                        left = sourceRect.Width;
                        right = 0;
                        break;
                    case HorizontalAlignment.Right:
                        boundsWithMargins.X = boundsWithMargins.X + boundsWithMargins.Width - sourceRect.Width;
                        boundsWithMargins.Width = sourceRect.Width;
                        left = 0;
                        right = sourceRect.Width;
                        break;
                }

                // On a non-stretched vertical axis, the top and bottom rows become 0, so the
                // middle row carries the full source height unscaled. Stretch keeps the Border
                // heights.
                switch (image.VerticalAlignment)
                {
                    case VerticalAlignment.Center:
                    {
                        boundsWithMargins.Y = (int)Math.Floor(boundsWithMargins.Y + boundsWithMargins.Height / 2.0f - sourceRect.Height / 2.0f);
                        boundsWithMargins.Height = sourceRect.Height;
                        top = 0;
                        bottom = 0;
                        break;
                    }
                    case VerticalAlignment.Top:
                        top = 0;
                        bottom = 0;
                        boundsWithMargins.Height = sourceRect.Height;
                        break;
                    case VerticalAlignment.Bottom:
                        boundsWithMargins.Y = boundsWithMargins.Y + boundsWithMargins.Height - sourceRect.Height;
                        boundsWithMargins.Height = sourceRect.Height;
                        top = 0;
                        bottom = 0;
                        break;
                }

                // 0 - 1 - 2
                // 3 - 4 - 5 
                // 6 - 7 - 8

                // 0
                var pos = new Vector2(boundsWithMargins.X, boundsWithMargins.Y);
                // Corner slices 0, 2, 6 and 8 are drawn with a position and no destination size,
                // so they keep their source pixel size.
                var src = new Rectangle(sourceRect.X, sourceRect.Y, left, top);
                transform.Draw(SpriteBatch, texture, pos, src, fixedColor);

                // 1
                var destRect = new RectangleF(boundsWithMargins.X + left, boundsWithMargins.Y, boundsWithMargins.Width - left - right, top);
                // Edge slices stretch along one axis and slice 4 along both: with Border 8 on a
                // 32x32 source in 100x40 bounds, the 16x16 centre is stretched to 84x24.
                var srcRect = new Rectangle(sourceRect.X + left, sourceRect.Y, sourceRect.Width - left - right, top);
                transform.Draw(SpriteBatch, texture, destRect, srcRect, fixedColor);

                // 2
                pos = new Vector2(boundsWithMargins.X + boundsWithMargins.Width - right, boundsWithMargins.Y);
                src = new Rectangle(sourceRect.X + sourceRect.Width - right, sourceRect.Y, right, top);
                transform.Draw(SpriteBatch, texture, pos, src, fixedColor);

                // 3
                destRect = new RectangleF(boundsWithMargins.X, boundsWithMargins.Y + top, left, boundsWithMargins.Height - top - bottom);
                srcRect = new Rectangle(sourceRect.X, sourceRect.Y + top, left, sourceRect.Height - top - bottom);
                transform.Draw(SpriteBatch, texture, destRect, srcRect, fixedColor);

                // 4
                destRect = new RectangleF(boundsWithMargins.X + left, boundsWithMargins.Y + top, boundsWithMargins.Width - left - right, boundsWithMargins.Height - top - bottom);
                srcRect = new Rectangle(sourceRect.X + left, sourceRect.Y + top, sourceRect.Width - left - right, sourceRect.Height - top - bottom);
                transform.Draw(SpriteBatch, texture, destRect, srcRect, fixedColor);

                // 5
                destRect = new RectangleF(boundsWithMargins.X + boundsWithMargins.Width - right, boundsWithMargins.Y + top, right, boundsWithMargins.Height - top - bottom);
                srcRect = new Rectangle(sourceRect.X + sourceRect.Width - right, sourceRect.Y + top, right, sourceRect.Height - top - bottom);
                transform.Draw(SpriteBatch, texture, destRect, srcRect, fixedColor);

                // 6
                pos = new Vector2(boundsWithMargins.X, boundsWithMargins.Y + boundsWithMargins.Height - bottom);
                src = new Rectangle(sourceRect.X, sourceRect.Y + sourceRect.Height - bottom, left, bottom);
                transform.Draw(SpriteBatch, texture, pos, src, fixedColor);

                // 7
                destRect = new RectangleF(boundsWithMargins.X + left, boundsWithMargins.Y + boundsWithMargins.Height - bottom, boundsWithMargins.Width - left - right, bottom);
                srcRect = new Rectangle(sourceRect.X + left, sourceRect.Y + sourceRect.Height - bottom, sourceRect.Width - left - right, bottom);
                transform.Draw(SpriteBatch, texture, destRect, srcRect, fixedColor);

                // 8
                pos = new Vector2(boundsWithMargins.X + boundsWithMargins.Width - right, boundsWithMargins.Y + boundsWithMargins.Height - bottom);
                src = new Rectangle(sourceRect.X + sourceRect.Width - right, sourceRect.Y + sourceRect.Height - bottom, right, bottom);
                transform.Draw(SpriteBatch, texture, pos, src, fixedColor);
            }
            else
            {
                // With no Stretch axis the source is drawn at its own size; Left, Top and any
                // other alignment keep the top-left corner of the margined bounds, and centred
                // positions are floored to whole units.
                var srcRect = image.SourceRectangle;

                var dest = new Vector2(boundsWithMargins.X, boundsWithMargins.Y);

                switch (image.HorizontalAlignment)
                {
                    case HorizontalAlignment.Center:
                        dest.X = (float)Math.Floor(boundsWithMargins.X + boundsWithMargins.Width / 2 - srcRect.Width / 2.0f);
                        break;

                    case HorizontalAlignment.Right:
                        dest.X = boundsWithMargins.X + boundsWithMargins.Width - srcRect.Width;
                        break;
                }

                switch (image.VerticalAlignment)
                {
                    case VerticalAlignment.Center:
                        dest.Y = (float)Math.Floor(boundsWithMargins.Y + boundsWithMargins.Height / 2 - srcRect.Height / 2.0f);
                        break;

                    case VerticalAlignment.Bottom:
                        dest.Y = boundsWithMargins.Y + boundsWithMargins.Height - srcRect.Height;
                        break;
                }

                transform.Draw(SpriteBatch, texture, dest, image.SourceRectangle, fixedColor);
            }
        }

        /// <summary>
        /// Content bounds are the actual bounds minus padding (X left, Y top, Z right, W bottom),
        /// each value rounded by adding 0.5 and truncating: an ActualX of 10.4 plus padding 2 gives
        /// 12.9, which becomes 12. Truncation is toward zero, so this is round-half-up only for
        /// values that are not negative.
        /// </summary>
        protected static RectangleF GetContentBoundsRounded(UIControl control)
        {
            var padding = control.Padding;
            return new RectangleF((float)(int)(control.ActualX + padding.X + 0.5f),
                (float)(int)(control.ActualY + padding.Y + 0.5f),
                (float)(int)(control.ActualWidth - padding.X - padding.Z + 0.5f),
                (float)(int)(control.ActualHeight - padding.Y - padding.W + 0.5f));
        }

        /// <summary>
        /// Same content bounds without rounding, used where an image should keep sub-unit
        /// placement.
        /// </summary>
        protected static RectangleF GetContentBounds(UIControl control)
        {
            var padding = control.Padding;
            return new RectangleF(control.ActualX + padding.X, control.ActualY + padding.Y,
                control.ActualWidth - padding.X - padding.Z,
                control.ActualHeight - padding.Y - padding.W);
        }

        /// <summary>
        /// The full control bounds, ignoring padding, rounded the same way; all theme state images
        /// are laid out from these.
        /// </summary>
        protected static RectangleF GetActualBoundsRounded(UIControl control)
        {
            return new RectangleF((float)(int)(control.ActualX + 0.5f), (float)(int)(control.ActualY + 0.5f),
                (float)(int)(control.ActualWidth + 0.5f), (float)(int)(control.ActualHeight + 0.5f));
        }

        /// <summary>
        /// Unsubscribes from the theme asset so it no longer refers back to this renderer, then
        /// disposes the rasterizer state created in the constructor and the white texture if it was
        /// ever created.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (themeAsset != null)
            {
                themeAsset.Changed -= OnThemeAssetChanged;
            }

            rasterizerState.Dispose();

            if (whiteTexture != null && !whiteTexture.IsDisposed)
            {
                whiteTexture.Dispose();
            }
        }

        /// <summary>
        /// Runs the same cleanup if Dispose was never called.
        /// </summary>
        ~UIRenderer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        private void OnThemeAssetChanged(object sender, EventArgs e)
        {
            // Rereads the reloaded asset and resets the template cache and font scale just as
            // assigning a new theme does.
            theme = themeAsset.Asset;
            InitializeTheme();
        }

        /// <summary>
        /// Clearing templates makes GetControlTemplate rebuild them from the new styles; zeroing
        /// the scale makes the next GetFont rebuild the fonts; listeners are told last, once both
        /// caches are reset.
        /// </summary>
        private void InitializeTheme()
        {
            templates.Clear();
            currentFontScale = 0;
            OnControlTemplatesChanged(EventArgs.Empty);
        }

        private void OnControlTemplatesChanged(EventArgs e)
        {
            ControlTemplatesChanged?.Invoke(this, e);
        }

        /// <summary>
        /// A tag name absent from the theme yields a new default ThemeTextTag instead of an
        /// exception.
        /// </summary>
        public ThemeTextTag GetTag(string name)
        {
            return !Theme.Tags.Contains(name) ? new ThemeTextTag() : Theme.Tags[name];
        }

        /// <summary>
        /// Rebuilds every font first if UIScale has changed since the last build, so Screen and
        /// Theme must both be set. A blank or unknown name falls back to the theme's default font.
        /// </summary>
        public Font.Font GetFont(string name)
        {
            if (currentFontScale != screen.UIScale)
            {
                InitializeFonts();
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                return defaultFont;
            }

            return fonts.TryGetValue(name, out Font.Font font) ? font : defaultFont;
        }

        /// <summary>
        /// Unlike TryGetTexture, this looks the name up with the theme's indexer, so it assumes the
        /// texture exists.
        /// </summary>
        public Texture2D GetTexture(string name)
        {
            return Theme.Textures[name].Texture;
        }

        /// <summary>
        /// Returns false with a null texture when the theme has no texture by that name.
        /// </summary>
        public bool TryGetTexture(string name, out Texture2D texture)
        {
            if (Theme.Textures.TryGet(name, out ThemeTexture themeTexture) == false)
            {
                texture = null;
                return false;
            }

            texture = themeTexture.Texture;
            return true;
        }

        /// <summary>
        /// Templates are cached by style name only, so the first control to ask for a style decides
        /// which type's default overrides that cached template carries. For a style the theme
        /// lacks, a fresh empty template is returned and not cached. Type overrides are applied
        /// before style attributes, so the theme's values win.
        /// </summary>
        public GameObject GetControlTemplate(UIControl control, string style)
        {
            if (templates.TryGetValue(style, out GameObject template))
                return template;

            template = new GameObject();

            if (Theme.Styles.TryGet(style, out ThemeStyle themeStyle) == false)
                return template;

            AddValueOverrides(template, control.GetType());
            AddStyleAttributes(template, themeStyle);
            templates.Add(style, template);

            return template;
        }

        private void AddStyleAttributes(GameObject template, ThemeStyle themeStyle)
        {
            if (themeStyle.Inherits != null)
            {
                // The inherited style is applied first, so a derived style's attributes parse
                // later and overwrite the same properties.
                AddStyleAttributes(template, themeStyle.Inherits);
            }

            IGameProperty property;
            foreach (var attribute in themeStyle.Attributes)
            {
                try
                {
                    property = template.Properties.Get(attribute.Name);

                    // A property lookup that returns null is skipped; a KeyNotFoundException is
                    // rethrown with the attribute name, keeping the original as its inner
                    // exception.
                    if (property != null)
                        property.Parse(attribute.Value);
                }
                catch (KeyNotFoundException e)
                {
                    throw new KeyNotFoundException("The game property with the name '" + attribute.Name + "' could not be found.", e);
                }
            }
        }

        /// <summary>
        /// Walks the base types up to, but not including, GameObject and applies the most basic
        /// type's overrides first, so a derived type's values win: for C deriving from B deriving
        /// from GameObject, B's overrides are set before C's.
        /// </summary>
        private void AddValueOverrides(GameObject template, Type type)
        {
            var parentType = type.BaseType;

            if (parentType != typeof(GameObject) && parentType != null)
            {
                AddValueOverrides(template, parentType);
            }

            if (UIControl.DefaultValueOverrides.TryGetValue(type, out var valueOverrides) == false)
                return;

            foreach (var overridePair in valueOverrides)
            {
                template.Properties.Get(overridePair.Key).Value = overridePair.Value;
            }
        }

        /// <summary>
        /// Opens a deferred batch with linear clamped sampling, the blend, depth and
        /// scissor-enabled rasterizer states from the constructor, and EffectOverride; it does
        /// nothing while a batch is already open.
        /// </summary>
        public void BeginBatch()
        {
            if (batchActive == false)
            {
                SpriteBatch.Begin(SpriteSortMode.Deferred, blendState, SamplerState.LinearClamp, depthStencilState, rasterizerState, EffectOverride);
                batchActive = true;
            }
        }

        /// <summary>
        /// Sends the queued sprites to the GPU; it does nothing when no batch is open.
        /// </summary>
        public void EndBatch()
        {
            if (batchActive == false)
                return;

            SpriteBatch.End();
            batchActive = false;
        }

        /// <summary>
        /// Opens the batch if needed and leaves it open for the caller. The control's opacity and
        /// transform are combined into the caller's controlContext, which children inherit when the
        /// callback renders them, and both values are restored on every return path so siblings see
        /// the parent's values.
        /// </summary>
        public void Render(UIControl control, RenderContext controlContext)
        {
            BeginBatch();

            // A style name the theme lacks leaves style null, which gives no state and falls
            // through to a callback found by the control's Style name.
            Theme.Styles.TryGet(control.Style, out var style);

            var oldOpacity = controlContext.Opacity;
            var oldRenderTransform = controlContext.RenderTransform;
            // Opacity multiplies down the tree: a parent at 0.5 and a control at 0.8 give 0.4 for
            // this control and its children.
            controlContext.Opacity *= control.Opacity;

            if (control.HasRenderTransform)
            {
                controlContext.RenderTransform *= control.RenderTransform;
            }

            var renderContext = new UIRenderContext
            {
                State = GetState(control, style),
                Control = control,
                DeltaTime = (float)controlContext.DeltaTime.TotalSeconds,
                RenderTransform = controlContext.RenderTransform,
                ControlContext = controlContext
            };

            // When the chosen state defines an opacity, it replaces the accumulated value instead
            // of multiplying it.
            renderContext.Opacity = GetEffectiveOpacity(renderContext);

            // A fully transparent control skips its background, callback and therefore every
            // child.
            if (renderContext.Opacity <= float.Epsilon)
            {
                controlContext.Opacity = oldOpacity;
                controlContext.RenderTransform = oldRenderTransform;
                return;
            }

            renderContext.ForeColor = GetForeground(control, renderContext.State, renderContext.Opacity);

            // Render background
            var background = renderContext.Control.Background;

            if (background.A > 0)
            {
                // Color channels should be premultiplied for correct edges on linear filtered textures
                var backgroundColorFinal = background.ToVector4();
                // Premultiplies the colour channels by alpha: (1, 0, 0, 0.5) becomes (0.5, 0, 0,
                // 0.5), which matches the AlphaBlend state. The fill covers the rounded content
                // bounds, inside the padding.
                backgroundColorFinal = new Vector4(backgroundColorFinal.X * backgroundColorFinal.W, backgroundColorFinal.Y * backgroundColorFinal.W, backgroundColorFinal.Z * backgroundColorFinal.W, backgroundColorFinal.W);
                renderContext.RenderTransform.Draw(SpriteBatch, WhiteTexture, GetContentBoundsRounded(renderContext.Control), null, new Color(backgroundColorFinal));
            }

            var renderCallback = GetRenderCallback(renderContext, style);
            renderCallback?.Invoke(renderContext);

            controlContext.Opacity = oldOpacity;
            controlContext.RenderTransform = oldRenderTransform;
        }

        /// <summary>
        /// The state's foreground, if any, overrides the control's; its alpha is scaled by opacity
        /// and the colour converted to premultiplied form.
        /// </summary>
        private Color GetForeground(UIControl control, ThemeState state, float opacity)
        {
            var foreground = (state?.Foreground ?? control.Foreground).ToVector4() * new Vector4(1, 1, 1, opacity);
            return Color.FromNonPremultiplied(foreground);
        }

        /// <summary>
        /// States are checked in list order: the first whose name equals the control's VisualState
        /// wins, and a state marked inherited also matches its visual parent's VisualState. If
        /// nothing matches, the first state in the list is used; a null style or an empty state
        /// list gives null.
        /// </summary>
        private ThemeState GetState(UIControl control, ThemeStyle style)
        {
            if (style == null)
                return null;

            var count = style.States.Count;

            if (count == 0)
                return null;

            var state = control.VisualState;

            for (var i = 0; i < count; i++)
            {
                var themeState = style.States[i];

                if (state == themeState.Name)
                    return themeState;

                if (themeState.IsInherited == false)
                    continue;

                var visualParent = control.VisualParent;
                if (visualParent != null && visualParent.VisualState == themeState.Name)
                    return themeState;
            }

            return style.States[0];
        }

        /// <summary>
        /// Checks each named style from the control's style up its Inherits chain, then the
        /// control's Style string, and finally uses RenderUIControl, so every control gets some
        /// callback.
        /// </summary>
        private Action<UIRenderContext> GetRenderCallback(UIRenderContext context, ThemeStyle style)
        {
            Action<UIRenderContext> action = null;

            for (; action == null && style != null; style = style.Inherits)
            {
                if (!string.IsNullOrEmpty(style.Name) && RenderCallbacks.TryGetValue(style.Name, out action))
                {
                    return action;
                }
            }

            if (RenderCallbacks.TryGetValue(context.Control.Style, out action))
            {
                return action;
            }

            return RenderUIControl;
        }

        private float GetEffectiveOpacity(UIRenderContext context)
        {
            // The state's Opacity, when set, takes precedence over the accumulated context
            // opacity.
            return context.State?.Opacity ?? context.ControlContext.Opacity;
        }

        /// <summary>
        /// Disposes the previous fonts, then creates each theme font at Size * UIScale pixels.
        /// Duplicate font names make Dictionary.Add throw, and Enumerable.First throws when no
        /// theme font is marked IsDefault.
        /// </summary>
        private void InitializeFonts()
        {
            foreach (var font in fonts.Values)
                font.Dispose();
            fonts.Clear();

            foreach (var themeFont in Theme.Fonts)
            {
                fonts.Add(themeFont.Name, new Font.Font(GraphicsDevice, themeFont.PathOrName, themeFont.Size * screen.UIScale, themeFont.Style));
            }

            if (Theme.Fonts != null)
                defaultFont = fonts[Theme.Fonts.First(f => f.IsDefault).Name];
            if (defaultFont == null)
                throw new Exception("No default font found.");

            // Recorded last, so GetFont rebuilds again only after the scale changes.
            currentFontScale = screen.UIScale;
        }
    }
}
