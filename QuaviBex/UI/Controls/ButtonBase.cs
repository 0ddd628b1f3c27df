/*
 * Provides the press-and-release behaviour shared by clickable controls. Pressing the left or
 * right mouse button sets a down flag, and releasing over the control while that flag is set
 * raises Click or RightClick. The state lives in registered game properties, so IsLeftDown,
 * IsSelected and the hover and focus flags also decide VisualState. Setting IsClicked to true
 * raises Click without mouse input, and disabling or hiding the control clears the left-button
 * state. Sounds named by PressedEvent and MouseOverEvent play through the AudioManager service
 * when an AudioProject is set.
 */
using System;
using QuaviBex.Audio;
using QuaviBex.Game;
using XInput = QuaviBex.Input;

namespace QuaviBex.UI.Controls
{
    public class ButtonBase : ContentControl
    {
        public static readonly GamePropertyMetadata<ClickMode> ClickModePropertyMeta =
            GamePropertyDatabase.CreateProperty<ClickMode>("ClickMode", "Input", null, ClickMode.Release);

        public static readonly GamePropertyMetadata<Boolean> IsLeftDownPropertyMeta =
            GamePropertyDatabase.CreateProperty<Boolean>("IsLeftDown", "Input", null, false);
        
        public static readonly GamePropertyMetadata<Boolean> IsRightDownPropertyMeta =
            GamePropertyDatabase.CreateProperty<Boolean>("IsRightDown", "Input", null, false);

        public static readonly GamePropertyMetadata<Boolean> IsClickedPropertyMeta =
            GamePropertyDatabase.CreateProperty<Boolean>("IsClicked", "Input", null, false);

        public static readonly GamePropertyMetadata<Boolean> IsSelectedPropertyMeta =
            GamePropertyDatabase.CreateProperty<Boolean>("IsSelected", "Input", null, false);

        public static readonly GamePropertyMetadata<String> MouseOverEventPropertyMeta =
            GamePropertyDatabase.CreateProperty<String>("MouseOverEvent", "Input");

        public static readonly GamePropertyMetadata<String> PressedEventPropertyMeta =
            GamePropertyDatabase.CreateProperty<String>("PressedEvent", "Input");

        public event EventHandler<EventArgs> Click;
        public event EventHandler<EventArgs> RightClick;

        public String MouseOverEvent
        {
            get { return GetValue(MouseOverEventPropertyMeta); }
            set { SetValue(MouseOverEventPropertyMeta, value); }
        }

        public String PressedEvent
        {
            get { return GetValue(PressedEventPropertyMeta); }
            set { SetValue(PressedEventPropertyMeta, value); }
        }

        public ClickMode ClickMode
        {
            get { return GetValue(ClickModePropertyMeta); }
            set { SetValue(ClickModePropertyMeta, value); }
        }

        public Boolean IsLeftDown
        {
            get { return GetValue(IsLeftDownPropertyMeta); }
            set { SetValue(IsLeftDownPropertyMeta, value); }
        }
        public Boolean IsRightDown
        {
            get { return GetValue(IsRightDownPropertyMeta); }
            set { SetValue(IsRightDownPropertyMeta, value); }
        }

        public Boolean IsClicked
        {
            get { return GetValue(IsClickedPropertyMeta); }
            set { SetValue(IsClickedPropertyMeta, value); }
        }

        public Boolean IsSelected
        {
            get { return GetValue(IsSelectedPropertyMeta); }
            set { SetValue(IsSelectedPropertyMeta, value); }
        }

        /// <summary>
        /// Overrides the Focusable default to true for ButtonBase, so buttons can take focus
        /// without setting it on each instance.
        /// </summary>
        static ButtonBase()
        {
            OverrideDefaultValue(typeof (ButtonBase), FocusablePropertyMeta, true);
        }

        public ButtonBase()
        {
            Style = "ButtonBase";

            // Only a change whose new value is true raises Click, so setting IsClicked from code
            // acts as a click. Setting it back to false raises nothing.
            Properties.Get(IsClickedPropertyMeta).Changed +=
                (s, e) =>
                {
                    if (e.NewValue)
                        OnLeftClick();
                };

            // Both properties share one handler that reads the current value of each, so turning
            // either one off resets the press state.
            Properties.Get(IsEnabledPropertyMeta).Changed += OnDisable;
            Properties.Get(IsVisiblePropertyMeta).Changed += OnDisable;
        }

        private void OnDisable(Object sender, GamePropertyEventArgs<Boolean> e)
        {
            if (!IsEnabled || !IsVisible)
            {
                IsClicked = false;
                IsLeftDown = false;
            }
        }

        /// <summary>
        /// Left is tested first, so a press that reports both buttons only sets IsLeftDown. The
        /// method returns true only when a down flag was set.
        /// </summary>
        protected override Boolean OnMousePressed(XInput.MouseButtons button, Boolean isDoubleClick)
        {
            if ((button & XInput.MouseButtons.Left) != 0 && ActualIsEnabled )
            {
                PlaySelectButton();
                IsLeftDown = true;
                return true;
            }

            if ((button & XInput.MouseButtons.Right) != 0 && ActualIsEnabled)
            {
                PlaySelectButton();
                IsRightDown = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Nothing plays unless both AudioProject and PressedEvent are non-empty.
        /// </summary>
        private void PlaySelectButton()
        {
            if (!String.IsNullOrEmpty(AudioProject) && !String.IsNullOrEmpty(PressedEvent))
            {
                var audio = Environment.Services.GetService<AudioManager>();
                audio.PlayEventFireAndForget(AudioProject, PressedEvent, 1f);
            }
        }

        /// <summary>
        /// A click needs the press to have started on this control, the control to be still enabled
        /// and visible, and the pointer to be still over it. Releasing elsewhere clears the flag
        /// with no event, so dragging off cancels the press.
        /// </summary>
        protected override void OnMouseReleased(XInput.MouseButtons button)
        {
            if ((button & XInput.MouseButtons.Left) != 0 && ActualIsEnabled && ActualIsVisible && IsLeftDown)
            {
                if (IsMouseOver)
                    OnLeftClick();

                IsLeftDown = false;
            }

            // This branch is independent of the left one, so a release carrying both buttons can
            // raise both Click and RightClick.
            if ((button & XInput.MouseButtons.Right) != 0 && ActualIsEnabled && ActualIsVisible && IsRightDown)
            {
                if (IsMouseOver)
                    OnRightClick();

                IsRightDown = false;
            }
        }

        /// <summary>
        /// This is reached both from a mouse release and from IsClicked becoming true.
        /// </summary>
        public virtual void OnLeftClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }

        public virtual void OnRightClick()
        {
            if (RightClick != null)
                RightClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// The hover sound plays only for an enabled control that has both AudioProject and
        /// MouseOverEvent set.
        /// </summary>
        protected override void OnMouseEntered()
        {
            base.OnMouseEntered();

            if (ActualIsEnabled && !String.IsNullOrEmpty(AudioProject) && !String.IsNullOrEmpty(MouseOverEvent))
            {
                var audio = Environment.Services.GetService<AudioManager>();
                audio.PlayEventFireAndForget(AudioProject, MouseOverEvent, 1f);
            }
        }

        /// <summary>
        /// The first match wins, so a disabled button reads Disabled even when selected, and a
        /// selected button being pressed reads Selected. A held right button never yields Pressed,
        /// because only IsLeftDown is checked.
        /// </summary>
        public override String VisualState
        {
            get
            {
                if (!ActualIsEnabled)
                    return "Disabled";

                if (IsSelected)
                    return "Selected";

                if (IsLeftDown)
                    return "Pressed";

                if (IsMouseOver)
                    return "MouseOver";

                if (IsFocused)
                    return "Focused";

                return "Default";
            }
        }
    }
}
