using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using QuaviBex.Audio;
using QuaviBex.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    ///  A UI element that serves as the base class for other controls.
    /// </summary>
    public class UIControl : GameObject
    {
        // stores default value overrides defined through the OverrideDefaultValue method.
        internal static readonly Dictionary<Type, List<KeyValuePair<IGamePropertyMetadata, object>>> DefaultValueOverrides
            = new Dictionary<Type, List<KeyValuePair<IGamePropertyMetadata, object>>>();

        public static readonly GamePropertyMetadata<bool> FocusablePropertyMeta = GamePropertyDatabase.CreateProperty<bool>("Focusable", "Common\u00A0Properties", null, false);
        public static readonly GamePropertyMetadata<Color> ForegroundPropertyMeta = GamePropertyDatabase.CreateProperty<Color>("Foreground", "Common\u00A0Properties", null, Color.White);
        public static readonly GamePropertyMetadata<Color> BackgroundPropertyMeta = GamePropertyDatabase.CreateProperty<Color>("Background", "Common\u00A0Properties", null, Color.Transparent);
        public static readonly GamePropertyMetadata<float> OpacityPropertyMeta = GamePropertyDatabase.CreateProperty<float>("Opacity", "Common\u00A0Properties", null, 1f);
        public static readonly GamePropertyMetadata<HorizontalAlignment> HorizontalAlignmentPropertyMeta = GamePropertyDatabase.CreateProperty<HorizontalAlignment>("HorizontalAlignment", "Common\u00A0Properties", null, HorizontalAlignment.Left);
        public static readonly GamePropertyMetadata<VerticalAlignment> VerticalAlignmentPropertyMeta = GamePropertyDatabase.CreateProperty<VerticalAlignment>("VerticalAlignment", "Common\u00A0Properties", null, VerticalAlignment.Top);
        public static readonly GamePropertyMetadata<float> XPropertyMeta = GamePropertyDatabase.CreateProperty<float>("X", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<float> YPropertyMeta = GamePropertyDatabase.CreateProperty<float>("Y", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<float> WidthPropertyMeta = GamePropertyDatabase.CreateProperty<float>("Width", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<float> HeightPropertyMeta = GamePropertyDatabase.CreateProperty<float>("Height", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<float> MaxWidthPropertyMeta = GamePropertyDatabase.CreateProperty<float>("MaxWidth", "Common\u00A0Properties", null, float.NaN);
        public static readonly GamePropertyMetadata<float> MinWidthPropertyMeta = GamePropertyDatabase.CreateProperty<float>("MinWidth", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<float> MaxHeightPropertyMeta = GamePropertyDatabase.CreateProperty<float>("MaxHeight", "Common\u00A0Properties", null, float.NaN);
        public static readonly GamePropertyMetadata<float> MinHeightPropertyMeta = GamePropertyDatabase.CreateProperty<float>("MinHeight", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<bool> IsEnabledPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsEnabled", "Common\u00A0Properties", null, true);
        public static readonly GamePropertyMetadata<bool> IsVisiblePropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsVisible", "Common\u00A0Properties", null, true);
        public static readonly GamePropertyMetadata<Vector4> MarginPropertyMeta = GamePropertyDatabase.CreateProperty<Vector4>("Margin", "Common\u00A0Properties", null, Vector4.Zero);
        public static readonly GamePropertyMetadata<Vector4> PaddingPropertyMeta = GamePropertyDatabase.CreateProperty<Vector4>("Padding", "Common\u00A0Properties", null, Vector4.Zero);
        public static readonly GamePropertyMetadata<string> FontPropertyMeta = GamePropertyDatabase.CreateProperty<string>("Font", "Appearance", null, "");
        public static readonly GamePropertyMetadata<bool> IsMouseOverPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsMouseOver", "Misc", null, false);
        public static readonly GamePropertyMetadata<bool> IsFocusedPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsFocused", "Behavior", null, false);
        public static readonly GamePropertyMetadata<bool> IsFocusScopePropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsFocusScope", "Behavior", null, false);
        public static readonly GamePropertyMetadata<bool> FocusWhenMouseOverPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("FocusWhenMouseOver", "Behavior", null, false);
        public static readonly GamePropertyMetadata<Vector2> RenderTransformOriginPropertyMeta = GamePropertyDatabase.CreateProperty<Vector2>("RenderTransformOrigin", "Appearance", null, Vector2.Zero);
        public static readonly GamePropertyMetadata<Vector2> RenderScalePropertyMeta = GamePropertyDatabase.CreateProperty<Vector2>("RenderScale", "Appearance", null, Vector2.One);
        public static readonly GamePropertyMetadata<Vector2> RenderTranslationPropertyMeta = GamePropertyDatabase.CreateProperty<Vector2>("RenderTranslation", "Appearance", null, Vector2.Zero);
        public static readonly GamePropertyMetadata<float> RenderRotationPropertyMeta = GamePropertyDatabase.CreateProperty<float>("RenderRotation", "Appearance", null, 0f);
        public static readonly GamePropertyMetadata<string> AudioProjectPropertyMeta = GamePropertyDatabase.CreateProperty<string>("AudioProject", "Input", null, (string)null);
        public static readonly GamePropertyMetadata<bool> EnableTooltipWhenDisabledPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("EnableTooltipWhenDisabled", "Appearance", null, false);

        // the cached screen containing this control.
        private UIScreen screen;

        private string style;


        private Vector2 lastMeasureSize;
        private bool isMeasureInProgress;
        private bool isArrangeInProgress;
        private Vector2 lastArrangePosition, lastArrangeSize;

        // the child (or this control) that currently receives the mouse and keyboard input.
        private UIControl activatedControl;

        // the child that is currently beneath the mouse.
        private UIControl controlUnderMouse;

        // the mouse buttons currently held down on the activated control.
        private MouseButtons heldButtons;

        public UIControl()
        {
            Style = "UIControl";

            // Changing a position only needs a new arrange, while size and constraint changes need
            // a new measure, which in turn causes a new arrange.
            Properties.Get<float>(XPropertyMeta).Changed += (s, e) => InvalidateArrange();
            Properties.Get<float>(YPropertyMeta).Changed += (s, e) => InvalidateArrange();
            Properties.Get<float>(WidthPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<float>(HeightPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<Vector4>(MarginPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<Vector4>(PaddingPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<float>(MinWidthPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<float>(MinHeightPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<float>(MaxWidthPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<float>(MaxHeightPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get<bool>(IsVisiblePropertyMeta).Changed += (s, e) => InvalidateMeasure();

            // This handler is attached so removed children do not stay the captured control or the
            // control under the mouse.
            Children.CollectionChanged += OnInputChildCollectionChanged;
            EnableUserInput = true;
        }

        //
        // ======================================== PROPERTIES ========================================
        //
        #region Input *************************************************************************************

        /// <summary>
        /// Occurs when the mouse enters the control.
        /// </summary>
        public event EventHandler MouseEntered;

        /// <summary>
        /// Occurs when the mouse leaves the control.
        /// </summary>
        public event EventHandler MouseLeft;

        /// <summary>
        /// Gets or sets a value that indicates whether the controls receives mouse and keyboard input.
        /// </summary>
        public bool EnableUserInput { get; set; }

        /// <summary>
        /// Gets or sets a value indicating, in case the control is disabled, whether to
        /// send input events like MouseEntered to children for the purpose of showing tooltips.
        /// </summary>
        public bool EnableTooltipWhenDisabled
        {
            get { return GetValue(EnableTooltipWhenDisabledPropertyMeta); }
            set { SetValue(EnableTooltipWhenDisabledPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the audio project to use for this UI control's events.
        /// </summary>
        public string AudioProject
        {
            get { return GetValue(AudioProjectPropertyMeta); }
            set { SetValue(AudioProjectPropertyMeta, value); }
        }
        #endregion


        /// <summary>
        /// Gets or sets an arbitrary value associated with this UI control. Does not change or affect its behavior in any way.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control should automatically be focused using the focus manager when it's being hovered by the mouse.
        /// </summary>
        public bool FocusWhenMouseOver
        {
            get { return GetValue(FocusWhenMouseOverPropertyMeta); }
            set { SetValue(FocusWhenMouseOverPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is a focus scope.
        /// </summary>
        public bool IsFocusScope
        {
            get { return GetValue(IsFocusScopePropertyMeta); }
            set { SetValue(IsFocusScopePropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is focused within a focus scope.
        /// </summary>
        public bool IsFocused
        {
            get { return GetValue(IsFocusedPropertyMeta); }
            set { SetValue(IsFocusedPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is being hovered by the mouse.
        /// </summary>
        public bool IsMouseOver
        {
            get { return GetValue(IsMouseOverPropertyMeta); }
            set { SetValue(IsMouseOverPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control can be focused in a focus scope.
        /// </summary>
        public bool Focusable
        {
            get { return GetValue(FocusablePropertyMeta); }
            set { SetValue(FocusablePropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the color of the foreground.
        /// </summary>
        public Color Foreground
        {
            get { return GetValue(ForegroundPropertyMeta); }
            set { SetValue(ForegroundPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        public Color Background
        {
            get { return GetValue(BackgroundPropertyMeta); }
            set { SetValue(BackgroundPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the opacity of the control.
        /// </summary>
        public float Opacity
        {
            get { return GetValue(OpacityPropertyMeta); }
            set { SetValue(OpacityPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the control.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get { return GetValue(HorizontalAlignmentPropertyMeta); }
            set { SetValue(HorizontalAlignmentPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the control.
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            get { return GetValue(VerticalAlignmentPropertyMeta); }
            set { SetValue(VerticalAlignmentPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control can be interacted with or not.
        /// </summary>
        /// <remarks>
        /// Changing this value affects visuals, mouse and keyboard input.
        /// </remarks>
        public bool IsEnabled
        {
            get { return GetValue(IsEnabledPropertyMeta); }
            set { SetValue(IsEnabledPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control should be visible or not.
        /// </summary>
        /// <remarks>
        /// Changing this value affects visuals, mouse and keyboard input.
        /// </remarks>
        public bool IsVisible
        {
            get { return GetValue(IsVisiblePropertyMeta); }
            set { SetValue(IsVisiblePropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal offset in pixels in parent space.
        /// </summary>
        public float X
        {
            get { return GetValue(XPropertyMeta); }
            set { SetValue(XPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the vertical offset in pixels in parent space.
        /// </summary>
        public float Y
        {
            get { return GetValue(YPropertyMeta); }
            set { SetValue(YPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the width of the control.
        /// </summary>
        public float Width
        {
            get { return GetValue(WidthPropertyMeta); }
            set { SetValue(WidthPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the height of the control.
        /// </summary>
        public float Height
        {
            get { return GetValue(HeightPropertyMeta); }
            set { SetValue(HeightPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width of the control.
        /// </summary>
        public float MaxWidth
        {
            get { return GetValue(MaxWidthPropertyMeta); }
            set { SetValue(MaxWidthPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the maximum height of the control.
        /// </summary>
        public float MaxHeight
        {
            get { return GetValue(MaxHeightPropertyMeta); }
            set { SetValue(MaxHeightPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the minimum width of the control.
        /// </summary>
        public float MinWidth
        {
            get { return GetValue(MinWidthPropertyMeta); }
            set { SetValue(MinWidthPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the minimum height of the control.
        /// </summary>
        public float MinHeight
        {
            get { return GetValue(MinHeightPropertyMeta); }
            set { SetValue(MinHeightPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the margin around the control in pixels.
        /// </summary>
        public Vector4 Margin
        {
            get { return GetValue(MarginPropertyMeta); }
            set { SetValue(MarginPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the padding inside the control in pixels.
        /// </summary>
        public Vector4 Padding
        {
            get { return GetValue(PaddingPropertyMeta); }
            set { SetValue(PaddingPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the font used by the control as an asset path.
        /// </summary>
        public string Font
        {
            get { return GetValue(FontPropertyMeta); }
            set { SetValue(FontPropertyMeta, value); }
        }

        #region Render transform *************************************************************************************

        /// <summary>
        /// Gets or sets the relative origin used by render transformations.
        /// </summary>
        public Vector2 RenderTransformOrigin
        {
            get { return GetValue(RenderTransformOriginPropertyMeta); }
            set { SetValue(RenderTransformOriginPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the scale vector applied to this control for rendering.
        /// </summary>
        public Vector2 RenderScale
        {
            get { return GetValue(RenderScalePropertyMeta); }
            set { SetValue(RenderScalePropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the translation vector applied to this control for rendering.
        /// </summary>
        public Vector2 RenderTranslation
        {
            get { return GetValue(RenderTranslationPropertyMeta); }
            set { SetValue(RenderTranslationPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the rotation in radians applied to this control for rendering.
        /// </summary>
        public float RenderRotation
        {
            get { return GetValue(RenderRotationPropertyMeta); }
            set { SetValue(RenderRotationPropertyMeta, value); }
        }
        #endregion

        #region Layout *************************************************************************************

        /// <summary>
        /// Gets the actual horizontal offset of the control after size constraints are applied.
        /// </summary>
        public float ActualX { get; private set; }

        /// <summary>
        /// Gets the actual vertical offset of the control after size constraints are applied.
        /// </summary>
        public float ActualY { get; private set; }

        /// <summary>
        /// Gets the actual width of the control after size constraints are applied.
        /// </summary>
        public float ActualWidth { get; private set; }

        /// <summary>
        /// Gets the actual height of the control after size constraints are applied.
        /// </summary>
        public float ActualHeight { get; private set; }

        /// <summary>
        /// Gets the actual bounds of the control after size constraints are applied.
        /// </summary>
        public RectangleF ActualBounds { get { return new RectangleF(ActualX, ActualY, ActualWidth, ActualHeight); } }

        /// <summary>
        /// Gets the width requested from this control in the measure phase.
        /// </summary>
        public float DesiredWidth { get; private set; }

        /// <summary>
        /// Gets the height requested from this control in the measure phase.
        /// </summary>
        public float DesiredHeight { get; private set; }
        #endregion

        #region Visual layer *************************************************************************************

        /// <summary>
        /// Gets or sets an arbitrary value for the renderer to remember information about this control.
        /// </summary>
        public object RendererInfo { get; set; }

        /// <summary>
        /// Gets an arbitrary information about the current state of a control's visual, used by the renderer to look up 3D models and effects.
        /// </summary>
        public virtual string VisualState
        {
            get
            {
                // ActualIsEnabled also checks the ancestors, so a control inside a disabled parent
                // shows as Disabled.
                if (!ActualIsEnabled)
                {
                    return "Disabled";
                }

                return "Default";
            }
        }
        #endregion

        public bool IsArrangeValid { get; private set; }

        public bool IsVisualValid { get; private set; }

        public bool IsMeasureValid { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the control and all its parents are enabled.
        /// </summary>
        public bool ActualIsEnabled { get { return IsLoaded && IsEnabled && (VisualParent == null || VisualParent.ActualIsEnabled); } }

        /// <summary>
        /// Gets a value indicating whether the control and all its parents are visible.
        /// </summary>
        public bool ActualIsVisible { get { return IsLoaded && IsVisible && (VisualParent == null || VisualParent.ActualIsVisible); } }

        /// <summary>
        /// Gets the screen this control is present in.
        /// </summary>
        public UIScreen Screen
        {
            get
            {
                if (screen != null)
                {
                    return screen;
                }

                // The first UIScreen found going up the tree, which may be this control, is
                // cached. Nothing here clears the cache, so moving the control to another screen
                // would leave it stale.
                for (UIControl control = this; control != null; control = control.VisualParent)
                {
                    screen = control as UIScreen;
                    if (screen != null)
                    {
                        return screen;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the visual parent of the control.
        /// </summary>
        public UIControl VisualParent { get { return (UIControl)Parent; } }

        /// <summary>
        /// Gets or sets the style that is used when rendering the control.
        /// </summary>
        public string Style
        {
            get { return style; }
            set
            {
                // Assigning the same style again skips looking up the template a second time.
                if (style == value)
                {
                    return;
                }

                style = value;
                ApplyTemplate();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control is focused in a focus scope.
        /// </summary>
        public bool IsFocusWithin { get; internal set; }


        /// <summary>
        /// Gets a value indicating whether the control is directly beneath the mouse.
        /// </summary>
        protected bool IsMouseDirectlyOver { get; private set; }

        /// <summary>
        /// Gets the render transform of the control in final render-space.
        /// </summary>
        public RenderTransform RenderTransform
        {
            get
            {
                return new RenderTransform(new Vector2(ActualX, ActualY), ActualWidth, ActualHeight, RenderTransformOrigin, RenderScale, RenderRotation, RenderTranslation);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control has a render-transform applied.
        /// </summary>
        public bool HasRenderTransform
        {
            get
            {
                return
                    RenderScale != Vector2.One ||
                    RenderRotation != 0 ||
                    RenderTranslation != Vector2.Zero;
            }
        }

        /// <summary>
        /// Gets or sets the content of a tooltip to show above this control when hovered.
        /// </summary>
        public object ToolTip { get; set; }

        /// <summary>
        /// Overrides the default value of a property for the given control type.
        /// </summary>
        /// <typeparam name="T">The type of the property value.</typeparam>
        /// <param name="type">The control type the override applies to.</param>
        /// <param name="propertyMetadata">The metadata of the property.</param>
        /// <param name="value">The new default value.</param>
        protected static void OverrideDefaultValue<T>(Type type, GamePropertyMetadata<T> propertyMetadata, T value)
        {
            List<KeyValuePair<IGamePropertyMetadata, object>> overrides;
            if (!DefaultValueOverrides.TryGetValue(type, out overrides))
            {
                overrides = new List<KeyValuePair<IGamePropertyMetadata, object>>();
                DefaultValueOverrides.Add(type, overrides);
            }

            // Overrides are added to the list without checking for duplicates, so overriding the
            // same property twice keeps both entries.
            overrides.Add(new KeyValuePair<IGamePropertyMetadata, object>(propertyMetadata, value));
        }

        ///<inheritdoc/>
        protected override void OnLoad()
        {
            ApplyTemplate();
        }

        ///<inheritdoc/>
        protected override void OnUnload()
        {
            // Focus is cleared on unload so the focus manager does not keep pointing to a control
            // that has been detached.
            if (IsFocused && Screen != null)
            {
                Screen.FocusManager.ClearFocus();
            }

            base.OnUnload();
        }

        /// <summary>
        /// Updates the control and its children.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        protected virtual void OnUpdate(GameTime gameTime)
        {
            // A disabled or hidden control skips updating its whole subtree.
            if (!IsEnabled || !IsVisible)
            {
                return;
            }

            for (int i = Children.Count - 1; i >= 0; i--)
            {
                ((UIControl)Children[i]).OnUpdate(gameTime);
            }
        }

        /// <summary>
        /// Called when the style templates have changed; reapplies the template and invalidates the layout of this control and its children.
        /// </summary>
        protected virtual void TemplatesChanged()
        {
            ApplyTemplate();
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();

            foreach (UIControl child in Children)
            {
                child.TemplatesChanged();
            }
        }

        public void Render(RenderContext context)
        {
            // Rendering is skipped when nothing would show. It is also skipped when the combined
            // opacity or either actual size is zero, so a control that has not been arranged yet
            // is not drawn. When skipped, IsVisualValid is left as it was.
            if (IsVisible && context.Opacity * Opacity != 0 && ActualHeight != 0 && ActualWidth != 0)
            {
                OnRender(context);
                IsVisualValid = true;
            }
        }

        /// <summary>
        /// Renders the UI control.
        /// </summary>
        /// <param name="context">The context to render in.</param>
        protected virtual void OnRender(RenderContext context)
        {
            Screen.Renderer.Render(this, context);
        }

        /// <summary>
        /// Invalidates the UI control to mark it as needing to be arranged.
        /// </summary>
        public void InvalidateArrange()
        {
            IsVisualValid = false;

            // Invalidation stops at a control that is already invalid. This keeps the walk up the
            // tree short, relying on the rule that an invalid control's ancestors are already
            // invalid. Invalidating during this control's own arrange also stops here, so changes
            // made by OnArrange do not undo the pass that is running.
            if (isArrangeInProgress || !IsArrangeValid)
            {
                return;
            }

            IsArrangeValid = false;

            if (VisualParent != null)
            {
                VisualParent.InvalidateArrange();
            }
        }

        /// <summary>
        /// Invalidates the UI control to mark it as needing to be measured and arranged.
        /// </summary>
        public void InvalidateMeasure()
        {
            IsArrangeValid = false;
            IsVisualValid = false;

            // Arrange and visual are always marked dirty, but measure propagation is skipped while
            // a measure or arrange is in progress, or when the measure is already invalid.
            if (isMeasureInProgress || isArrangeInProgress || !IsMeasureValid)
            {
                return;
            }

            IsMeasureValid = false;

            if (VisualParent != null)
            {
                VisualParent.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Invalidates the UI control to mark it as needing to be redrawn.
        /// </summary>
        public void InvalidateVisual()
        {
            // An already-invalid visual stops the walk up, because its ancestors were invalidated
            // when it was.
            if (!IsVisualValid)
            {
                return;
            }

            IsVisualValid = false;

            if (VisualParent != null)
            {
                VisualParent.InvalidateVisual();
            }
        }

        // applies the control style template, i.e. retrieving and caching the style model.
        private void ApplyTemplate()
        {
            // Before the control is loaded there is no screen renderer to ask, so the template is
            // resolved in OnLoad instead.
            if (!IsLoaded)
            {
                return;
            }

            Template = Screen.Renderer.GetControlTemplate(this, Style);
        }

        /// <summary>
        /// Tests if the given position (in screen space) is inside this control.
        /// </summary>
        /// <param name="control">The control to test against. If null or this control, the bounds of this control are tested.</param>
        /// <param name="position">The mouse position to check in screen space.</param>
        /// <returns>True if the mouse position is "over" this control; otherwise, false.</returns>
        public virtual bool HitTest(UIControl control, Vector2 position)
        {
            // With a control argument other than this control, the method returns true without
            // checking the position. Only a null argument or this control tests the actual bounds,
            // and the position is cut to whole pixels first.
            return (control != this && control != null) || ActualBounds.Contains((int)position.X, (int)position.Y);
        }

        /// <summary>
        /// Arranges the UI element and its children within the given bounding area.
        /// </summary>
        /// <param name="position">The position of the upper left edge of the control.</param>
        /// <param name="size">The total size that's available to position in.</param>
        public void Arrange(Vector2 position, Vector2 size)
        {
            // A hidden control keeps its old Actual bounds and its old arrange flags.
            if (!IsVisible)
            {
                return;
            }

            // check if we even have to recalculate something
            if (IsArrangeValid && lastArrangePosition == position && lastArrangeSize == size)
            {
                return;
            }

            // cache current arrange parameters so we can check if a new arrange is necessary
            lastArrangePosition = position;
            lastArrangeSize = size;

            IsVisualValid = false;
            isArrangeInProgress = true;

            var margin = Margin;

            ActualX = position.X + margin.X;
            ActualY = position.Y + margin.Y;

            // Width and Height are read once so the virtual property lookups are not repeated.
            float w = Width, h = Height;

            // A Width above zero and not infinite is used as given. Otherwise the control fills
            // the space it is given minus its margins, never going below zero. For example, a size
            // of 200 with margins of 10 and 10 gives 180.
            ActualWidth = w > 0 && w != float.PositiveInfinity ? w : Math.Max(0, size.X - margin.X - margin.Z);
            ActualHeight = h > 0 && h != float.PositiveInfinity ? h : Math.Max(0, size.Y - margin.Y - margin.W);

            OnArrange(new Vector2(ActualX, ActualY), new Vector2(ActualWidth, ActualHeight));

            // IsArrangeValid is set only after OnArrange, so child invalidations raised during the
            // pass are swallowed and do not mark this control dirty again.
            IsArrangeValid = true;
            isArrangeInProgress = false;
        }

        /// <summary>
        /// Arranges the specified control by taking into account its alignments and constraint size.
        /// </summary>
        /// <param name="control">The UI control.</param>
        /// <param name="position">The position of the upper left edge of the control.</param>
        /// <param name="constraintSize">The constraint size. This size reflects the size actually available to the control.</param>
        protected static void Arrange(UIControl control, Vector2 position, Vector2 constraintSize)
        {
            if (control == null)
            {
                return;
            }

            // A control's X and Y are added to the slot position as offsets before alignment.
            Vector2 newPosition = position + new Vector2(control.X, control.Y);
            Vector2 size = constraintSize;

            // align control x
            if (constraintSize.X > control.DesiredWidth)
            {
                switch (control.HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        size.X = control.DesiredWidth;
                        break;
                    case HorizontalAlignment.Center:
                        // Centering splits the extra space evenly. For example, a slot of 100 with
                        // a desired width of 40 moves the control by 30.
                        newPosition.X += constraintSize.X / 2 - control.DesiredWidth / 2;
                        size.X = control.DesiredWidth;
                        break;
                    case HorizontalAlignment.Right:
                        // Right alignment moves the control by all of the extra space. For
                        // example, a slot of 100 with a desired width of 40 moves it by 60.
                        newPosition.X += constraintSize.X - control.DesiredWidth;
                        size.X = control.DesiredWidth;
                        break;
                }
            }

            // align control y
            if (constraintSize.Y > control.DesiredHeight)
            {
                switch (control.VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        size.Y = control.DesiredHeight;
                        break;
                    case VerticalAlignment.Center:
                        newPosition.Y += constraintSize.Y / 2 - control.DesiredHeight / 2;
                        size.Y = control.DesiredHeight;
                        break;
                    case VerticalAlignment.Bottom:
                        newPosition.Y += constraintSize.Y - control.DesiredHeight;
                        size.Y = control.DesiredHeight;
                        break;
                }
            }

            control.Arrange(newPosition, size);
        }

        /// <summary>
        /// Called during layout, arranges all children in this control. Controls that manage the layout of their children should override this and arrange their children in a specific way.
        /// </summary>
        /// <param name="position">The position of the upper left edge of the control.</param>
        /// <param name="size">The total size that's available to position in.</param>
        protected virtual void OnArrange(Vector2 position, Vector2 size)
        {
            var padding = Padding;

            // Controls also obey the Padding property, which effectively reduces the size of the arrange constraints and offsets in arranging children.
            position += new Vector2(padding.X, padding.Y);
            // The padding is taken off the size available to the children, so with large padding
            // the children can receive a negative size.
            size -= new Vector2(padding.X + padding.Z, padding.Y + padding.W);

            foreach (UIControl c in Children)
            {
                Arrange(c, position, size);
            }
        }

        /// <summary>
        /// Measures the UI element and its children within the given bounding area.
        /// </summary>
        /// <param name="availableSize">The available size that the parent element can give to the child elements.</param>
        public void Measure(Vector2 availableSize)
        {
            // The measure is reused only if the available size is exactly the same. Any change,
            // even a tiny float one, measures again.
            if (IsMeasureValid && availableSize == lastMeasureSize)
            {
                return;
            }

            lastMeasureSize = availableSize;
            // A new measure always forces a new arrange, because the desired size may change.
            InvalidateArrange();

            // A hidden control asks for no space at all, not even for its margin.
            if (!IsVisible)
            {
                DesiredWidth = 0;
                DesiredHeight = 0;
                IsMeasureValid = true;
                return;
            }

            isMeasureInProgress = true;

            var margin = Margin;

            availableSize.X -= margin.X + margin.Z;
            availableSize.Y -= margin.Y + margin.W;

            float maxWidth = MaxWidth;
            float maxHeight = MaxHeight;

            // NaN, the default for MaxWidth and MaxHeight, never wins a greater-than comparison,
            // so an unset maximum leaves the size unclamped.
            if (availableSize.X > maxWidth)
            {
                availableSize.X = maxWidth;
            }

            if (availableSize.Y > maxHeight)
            {
                availableSize.Y = maxHeight;
            }

            var desiredSize = OnMeasure(availableSize);

            // The clamp uses the same NaN maximums, so its result with an unset maximum depends on
            // how MathHelper.Clamp handles NaN.
            desiredSize.X = MathHelper.Clamp(desiredSize.X, MinWidth, maxWidth);
            desiredSize.Y = MathHelper.Clamp(desiredSize.Y, MinHeight, maxHeight);

            // The margin is added back after clamping, so Min and Max apply to the content box.
            // For example, a desired width of 50 with MinWidth 80 and a horizontal margin of 5+5
            // gives a DesiredWidth of 90.
            DesiredWidth = desiredSize.X + margin.X + margin.Z;
            DesiredHeight = desiredSize.Y + margin.Y + margin.W;

            IsMeasureValid = true;
            isMeasureInProgress = false;
        }

        /// <summary>
        /// When implemented using a derived class, measures the size in layout required for child elements and determines a size for a derived-class.
        /// </summary>
        /// <param name="availableSize">The available size that the parent element can give to the child elements.</param>
        /// <returns>The size that derived class wants to determine for itself based on its children.</returns>
        protected virtual Vector2 OnMeasure(Vector2 availableSize)
        {
            // An explicit Width only shrinks the space offered to the children. It never grows it
            // beyond what the parent offered.
            if (Width > 0 && Width != float.PositiveInfinity && Width < availableSize.X)
            {
                availableSize.X = Width;
            }

            if (Height > 0 && Height != float.PositiveInfinity && Height < availableSize.Y)
            {
                availableSize.Y = Height;
            }

            var padding = Padding;

            availableSize.X -= padding.X + padding.Z;
            availableSize.Y -= padding.Y + padding.W;

            foreach (UIControl c in Children)
            {
                c.Measure(availableSize);
            }

            // calculate desired size by measuring all child controls

            Vector2 desiredSize = Vector2.Zero;

            if (Width > 0 && Width != float.PositiveInfinity)
            {
                desiredSize.X = Width;
            }
            else
            {
                foreach (UIControl c in Children)
                {
                    // An infinite child X is treated as zero so the desired size stays finite.
                    float x = !float.IsPositiveInfinity(c.X) ? c.X : 0;
                    // The desired size is the largest right edge among the children, plus this
                    // control's padding. For example, X 10 with a desired width of 50 and padding
                    // of 5+5 gives 70.
                    desiredSize.X = Math.Max(desiredSize.X, x + c.DesiredWidth + padding.X + padding.Z);
                }
            }

            if (Height > 0 && Height != float.PositiveInfinity)
            {
                desiredSize.Y = Height;
            }
            else
            {
                foreach (UIControl c in Children)
                {
                    float y = !float.IsPositiveInfinity(c.Y) ? c.Y : 0;
                    desiredSize.Y = Math.Max(desiredSize.Y, y + c.DesiredHeight + padding.Y + padding.W);
                }
            }

            return desiredSize;
        }

        /// <summary>
        /// Recursively searches for the requested control by name.
        /// </summary>
        /// <param name="name">The name of the control to search for.</param>
        /// <param name="comparer">The comparer to use to test if names are equal.</param>
        /// <returns>The requested control, or null if not found.</returns>
        public UIControl GetControl(string name, StringComparer comparer)
        {
            if (comparer.Compare(Name, name) == 0)
            {
                return this;
            }

            foreach (UIControl child in Children)
            {
                var control = child.GetControl(name, comparer);

                if (control != null)
                {
                    return control;
                }
            }

            return null;
        }

        /// <summary>
        /// This method verifies layout is up to date.
        /// </summary>
        internal virtual void UpdateLayout()
        {
            // When a control is out of date, the layout pass starts from the top of the tree, so
            // parent constraints are always applied.
            if (!IsArrangeValid)
            {
                if (VisualParent != null)
                {
                    VisualParent.UpdateLayout();
                }
                else
                {
                    // A root control is measured with unlimited space and then arranged at exactly
                    // its desired size.
                    this.Measure(new Vector2(float.PositiveInfinity));
                    Arrange(Vector2.Zero, new Vector2(DesiredWidth, DesiredHeight));
                }
            }
        }

        // returns the child that holds the focus, or null if this control itself is focused or nothing is focused within.
        private UIControl GetFocusedChild()
        {
            // This returns null when this control holds the focus itself, so the focus search
            // stops at the focused control.
            if (!IsFocusWithin || IsFocused)
            {
                return null;
            }

            foreach (UIControl child in Children)
            {
                if (child.IsFocusWithin)
                {
                    return child;
                }
            }

            return null;
        }

        private void InvokeMouseEntered()
        {
            IsMouseOver = true;
            OnMouseEntered();
        }

        private void InvokeMouseLeft()
        {
            IsMouseOver = false;

            // Leaving cascades down to the child under the mouse, so the whole chain under the
            // pointer gets MouseLeft and stops showing IsMouseOver.
            if (controlUnderMouse != null)
            {
                controlUnderMouse.InvokeMouseLeft();
                controlUnderMouse = null;
            }

            OnMouseLeft();
        }

        /// <summary>
        /// Called when a mouse button is pressed over the control.
        /// </summary>
        /// <returns>True if the control handled the press; otherwise, false.</returns>
        protected virtual bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            return false;
        }

        /// <summary>
        /// Called when a mouse button is released that was pressed on the control.
        /// </summary>
        protected virtual void OnMouseReleased(MouseButtons button)
        {
        }

        /// <summary>
        /// Called when the mouse enters the control. Raises the <see cref="MouseEntered"/> event.
        /// </summary>
        protected virtual void OnMouseEntered()
        {
            var handler = MouseEntered;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the mouse leaves the control. Raises the <see cref="MouseLeft"/> event.
        /// </summary>
        protected virtual void OnMouseLeft()
        {
            var handler = MouseLeft;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the mouse moves over the control.
        /// </summary>
        protected virtual void OnMouseMoved(Vector2 screenLocation, Vector2 localLocation)
        {
        }

        /// <summary>
        /// Called when the mouse wheel is rotated over the control.
        /// </summary>
        /// <returns>True if the control handled the rotation; otherwise, false.</returns>
        protected virtual bool OnMouseWheelRotated(float ticks)
        {
            return false;
        }

        /// <summary>
        /// Called when a key is pressed.
        /// </summary>
        /// <returns>True if the control handled the key; otherwise, false.</returns>
        protected virtual bool OnKeyPressed(Keys key, bool repetition)
        {
            return false;
        }

        /// <summary>
        /// Called when a key is released.
        /// </summary>
        protected virtual void OnKeyReleased(Keys key)
        {
        }

        /// <summary>
        /// Called when a character is typed while the control is focused.
        /// </summary>
        protected virtual void OnCharacterPressed(char key)
        {
        }

        internal void MouseMoved(Vector2 screenLocation, Vector2 localLocation)
        {
            bool isDirectlyOver = false;

            if (!EnableUserInput)
            {
                return;
            }

            // Both points are mapped back through this control's render transform, so hit tests
            // and handlers see coordinates in the untransformed layout space of its children.
            screenLocation = RenderTransform.InverseTransformPoint(screenLocation);
            localLocation = RenderTransform.InverseTransformPoint(localLocation);

            try
            {
                if (Focusable && !IsFocusWithin && FocusWhenMouseOver)
                {
                    // This uses the cached screen field, not the Screen property. It relies on
                    // Screen having been read earlier so that the field is filled.
                    screen.FocusManager.Focus(this);
                }

                // The captured control gets every move, even when the mouse is outside it, so a
                // drag can go on past its bounds.
                if (activatedControl != null)
                {
                    if (activatedControl == this)
                    {
                        OnMouseMoved(screenLocation, localLocation);
                    }
                    else
                    {
                        activatedControl.MouseMoved(screenLocation, localLocation);
                        OnMouseMoved(screenLocation, localLocation);
                    }
                }

                UIControl focusedChild = GetFocusedChild();
                // The focused child also gets moves, but only if it did not already get them as
                // the captured control, so no child is sent the same move twice.
                if (focusedChild != null && focusedChild != activatedControl)
                {
                    focusedChild.MouseMoved(screenLocation, localLocation);
                    OnMouseMoved(screenLocation, localLocation);
                }

                // Children are walked from last to first, so the child added last, which is
                // assumed to be drawn on top, wins the hit test. Only the first child hit is
                // handled.
                for (int i = Children.Count - 1; i >= 0; i--)
                {
                    var child = (UIControl)Children[i];

                    if (child.ActualIsVisible && child.HitTest(null, screenLocation))
                    {
                        // The previous child under the mouse is told the mouse left before the new
                        // one is told it entered, so two children are never marked IsMouseOver at
                        // once.
                        if (controlUnderMouse != null && controlUnderMouse != child)
                        {
                            controlUnderMouse.InvokeMouseLeft();
                        }

                        if (controlUnderMouse != child)
                        {
                            controlUnderMouse = child;
                            controlUnderMouse.InvokeMouseEntered();
                        }

                        // The move is passed on only if this child was not already given it as the
                        // captured or focused child.
                        if (child != activatedControl && child != focusedChild)
                        {
                            child.MouseMoved(screenLocation, localLocation);
                            OnMouseMoved(screenLocation, localLocation);
                        }

                        // When a child is hit, this control is not directly over the mouse, so
                        // IsMouseDirectlyOver stays false through the finally block.
                        return;
                    }
                }

                if (controlUnderMouse != null)
                {
                    controlUnderMouse.InvokeMouseLeft();
                    controlUnderMouse = null;
                }

                // Screen.ControlUnderMouse ends up set by the deepest control whose own bounds
                // contain the mouse and no child hit.
                if (HitTest(null, screenLocation))
                {
                    isDirectlyOver = true;
                    Screen.ControlUnderMouse = this;

                    // This control handles the move itself only when no captured or focused child
                    // has already caused OnMouseMoved to run in this pass.
                    if (activatedControl == null && focusedChild == null)
                    {
                        OnMouseMoved(screenLocation, localLocation);
                    }
                }
            }
            finally
            {
                // This is set in a finally block, so an exception in a handler still clears a
                // stale directly-over flag.
                IsMouseDirectlyOver = isDirectlyOver;
            }
        }

        internal bool MouseButtonPressed(MouseButtons buttons, bool isDoubleClick)
        {
            if (!EnableUserInput)
            {
                return false;
            }

            // A self-capture that has become disabled or hidden is released with every held button
            // before the new press is routed, so the control does not stay stuck capturing input.
            if (activatedControl == this)
            {
                if (!activatedControl.ActualIsEnabled || !activatedControl.ActualIsVisible)
                {
                    activatedControl.MouseButtonReleased(heldButtons);
                    activatedControl = null;
                }
            }

            if (IsMouseOver && Focusable && !IsFocusWithin && !isDoubleClick)
            {
                screen.FocusManager.Focus(this);
            }

            if (activatedControl == null)
            {
                // Pressing a button starts a capture: the child under the mouse is preferred, then
                // this control if the mouse is directly over it. If neither is there, the press is
                // not handled.
                activatedControl = controlUnderMouse ?? (IsMouseDirectlyOver ? this : null);

                if (activatedControl == null)
                {
                    return false;
                }

                // A child that handles the press keeps the capture, and its buttons are added to
                // heldButtons so that later presses and releases at this level go on to that
                // child.
                if (activatedControl != this && activatedControl.MouseButtonPressed(buttons, isDoubleClick))
                {
                    heldButtons |= buttons;
                    return true;
                }

                // If the child does not handle the press, this control gets a chance. If it
                // handles it, it captures the input itself instead of the child.
                if (OnMousePressed(buttons, isDoubleClick))
                {
                    activatedControl = this;
                    heldButtons |= buttons;
                    return true;
                }

                // The capture is cleared when nobody handles the press, so the next press
                // hit-tests again from scratch.
                activatedControl = null;
                return false;
            }

            // While a capture is held, further presses go to the captured control even if the
            // mouse has moved onto another child.
            bool handled = activatedControl == this
                ? OnMousePressed(buttons, isDoubleClick)
                : activatedControl.MouseButtonPressed(buttons, isDoubleClick);

            if (handled)
            {
                heldButtons |= buttons;
            }

            return handled;
        }

        internal void MouseButtonReleased(MouseButtons buttons)
        {
            if (!EnableUserInput)
            {
                return;
            }

            // A release counts only if every released button was recorded as held here. Releases
            // for presses this control never handled are ignored, which keeps heldButtons from
            // going out of step.
            if ((heldButtons & buttons) != buttons)
            {
                return;
            }

            heldButtons &= ~buttons;

            if (activatedControl != null && activatedControl != this)
            {
                activatedControl.MouseButtonReleased(buttons);
            }
            else if (activatedControl == this)
            {
                OnMouseReleased(buttons);
            }

            // The capture ends only once all held buttons are released. For example, holding left
            // and right and then releasing left keeps the capture until right is released too.
            if (heldButtons == 0)
            {
                activatedControl = null;
            }
        }

        internal bool MouseWheelRotated(float ticks)
        {
            if (!EnableUserInput)
            {
                return false;
            }

            if (activatedControl != null && activatedControl != this && activatedControl.MouseWheelRotated(ticks))
            {
                return true;
            }

            if (controlUnderMouse != null && controlUnderMouse != this && controlUnderMouse.MouseWheelRotated(ticks))
            {
                return true;
            }

            return OnMouseWheelRotated(ticks);
        }

        internal bool KeyPressed(Keys key, bool repetition)
        {
            // Keys are dropped if this control or any ancestor is disabled or hidden, or if this
            // control is not loaded.
            if (!ActualIsEnabled || !ActualIsVisible || !EnableUserInput)
            {
                return false;
            }

            // While a capture is held, every key press is reported as handled, whatever the
            // captured control's handlers return. This stops siblings from also reacting to it.
            if (activatedControl != null)
            {
                if (activatedControl != this)
                {
                    activatedControl.KeyPressed(key, repetition);
                }
                else
                {
                    OnKeyPressed(key, repetition);
                }

                return true;
            }

            // This control gets the first chance at a key. After that, children are asked from
            // last to first until one handles it.
            if (OnKeyPressed(key, repetition))
            {
                return true;
            }

            for (int i = Children.Count - 1; i >= 0; i--)
            {
                var child = (UIControl)Children[i];
                if (child.KeyPressed(key, repetition))
                {
                    return true;
                }
            }

            return false;
        }

        internal void CharacteredPressed(char key)
        {
            if (!EnableUserInput)
            {
                return;
            }

            // Characters go only down the focus chain. A control that has neither the focus nor a
            // focused child ignores them.
            UIControl focusedChild = GetFocusedChild();
            if (focusedChild != null)
            {
                focusedChild.CharacteredPressed(key);
                return;
            }

            if (IsFocused)
            {
                OnCharacterPressed(key);
            }
        }

        internal void KeyReleased(Keys key)
        {
            if (!EnableUserInput)
            {
                return;
            }

            // A key release goes only to the captured child. With no capture, or with a
            // self-capture, every child gets the release whether or not it saw the press.
            if (activatedControl != null && activatedControl != this)
            {
                activatedControl.KeyReleased(key);
                return;
            }

            OnKeyReleased(key);

            for (int i = Children.Count - 1; i >= 0; i--)
            {
                var child = (UIControl)Children[i];
                child.KeyReleased(key);
            }
        }

        // clears the input state that refers to removed children.
        private void OnInputChildCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (UIControl child in e.OldItems)
                {
                    if (child == activatedControl)
                    {
                        // When the captured child is removed, only the buttons it held are cleared
                        // here. Buttons this control holds for other reasons are kept, and the
                        // stale reference is dropped so no input goes to a detached control.
                        heldButtons &= ~child.heldButtons;
                        activatedControl = null;
                    }

                    // Dropping the removed child here means it gets no MouseLeft later.
                    if (child == controlUnderMouse)
                    {
                        controlUnderMouse = null;
                    }
                }
            }
        }
    }
}
