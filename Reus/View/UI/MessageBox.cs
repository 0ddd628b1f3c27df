/*
 * Provides a dialog control that shows one icon button per possible answer and raises Clicked with
 * the chosen DialogBoxResult. OnLoad fetches the content and audio services, creates the button
 * panel and fills it from MessageBoxButtons as that property stands at load time. While IsModal is
 * true, the box claims every hit test and key press. HideAndClose disables the box, starts an
 * opacity animation and destroys the control when that animation finishes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using System;


namespace Reus.View.UI
{

    /// <summary>
    /// Carries the pressed button's answer to Clicked subscribers; Result is set only by the
    /// constructor.
    /// </summary>
    public class MessageBoxResultEventArgs : EventArgs
    {
        public MessageBoxResultEventArgs(DialogBoxResult result)
        {
            Result = result;
        }

        public DialogBoxResult Result { get; private set; }
    }

    public class MessageBox : UIControl
    {

        #region Events

        public event EventHandler<MessageBoxResultEventArgs> Clicked;

        #endregion


        #region Properties

        public bool IsModal
        {
            get { return GetValue(IsModalPropertyMeta); }
            set { SetValue(IsModalPropertyMeta, value); }
        }

        public DialogBoxButtons MessageBoxButtons
        {
            get { return GetValue(MessageBoxButtonsPropertyMeta); }
            set { SetValue(MessageBoxButtonsPropertyMeta, value); }
        }

        #endregion


        #region PropertyMetas

        /// <summary>
        /// The IsModal and MessageBoxButtons accessors above store their values through these
        /// metadata objects.
        /// </summary>
        public GamePropertyMetadata<bool> IsModalPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsModal", "Behavior", null, true);
        public GamePropertyMetadata<DialogBoxButtons> MessageBoxButtonsPropertyMeta = GamePropertyDatabase.CreateProperty<DialogBoxButtons>("MessageBoxButtons", "Behavior", null, DialogBoxButtons.YesNo);

        #endregion

        #region Fields

        private AudioManager audioManager;
        /// <summary>
        /// Protected so subclasses can reach the panel; AddButtons clears and refills it.
        /// </summary>
        protected StackPanel buttonPanel;
        private ContentManager contentManager;

        #endregion


        #region Constructors

        public MessageBox()
        {
            Style = "MessageBox";
        }

        #endregion


        #region Initializing

        protected override void OnLoad()
        {
            base.OnLoad();

            this.contentManager = Environment.Services.GetService<ContentManager>();

            this.buttonPanel = new StackPanel {
                Style = "MessageBox.ButtonPanel",
                Orientation = Orientation.Horizontal
            };
            this.Children.Add(this.buttonPanel);

            this.audioManager = Environment.Services.GetService<AudioManager>();

            // Must come after the panel and content manager are set up, because AddButton loads
            // icons through contentManager and adds buttons to buttonPanel.
            AddButtons();
        }
 
        #endregion


        #region Button handling

        private void AddButtons()
        {
            // Clearing first stops a repeated call from duplicating buttons. Any value other than
            // Ok or YesNo matches no case and leaves the panel empty.
            this.buttonPanel.VisualChildren.Clear();
            switch (MessageBoxButtons) {
                case DialogBoxButtons.Ok:
                    AddButton(DialogBoxResult.Ok);
                    break;

                case DialogBoxButtons.YesNo:
                    AddButton(DialogBoxResult.Yes);
                    AddButton(DialogBoxResult.No);
                    break;
            }
        }

        private void AddButton(DialogBoxResult result)
        {
            var button = new Button {
                Style = "MessageBox.Button",
                Content = new Image {
                    Texture = GetButtonIcon(result),
                },
            };
            // The lambda captures the result passed to this call, so each button reports its own
            // answer.
            button.Click += (s, e) => OnClicked(result);
            this.buttonPanel.VisualChildren.Add(button);
        }

        private Texture2D GetButtonIcon(DialogBoxResult result)
        {
            // Yes and Ok share the OK icon. Any result not listed here throws.
            switch (result) {
                case DialogBoxResult.No:
                    return this.contentManager.Load<Texture2D>("Textures/Icons/MessageBox/NO_icon");

                case DialogBoxResult.Ok:
                case DialogBoxResult.Yes:
                    return this.contentManager.Load<Texture2D>("Textures/Icons/MessageBox/OK_icon");

            default:
                throw new ArgumentOutOfRangeException("result");
            }
        }

        #endregion


        #region EventHandlers

        private void OnClicked(DialogBoxResult result)
        {
            // The sound plays before subscribers run, so it is heard even if a handler destroys
            // the box.
            this.audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/Select_Dialogue", 1.0f);

            // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
            // between the null check and the call.
            var clicked = Clicked;
            if (clicked != null) {
                clicked(this, new MessageBoxResultEventArgs(result));
            }
        }

        #endregion


        #region Controlls self visiblility

        public override bool HitTest(UIControl control, Vector2 position)
        {
            // Returning true for any position claims every hit while the box is modal; otherwise
            // the base test decides.
            if (IsModal) {
                return true;
            } else {
                return base.HitTest(control, position);
            }
        }

        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            // Likewise, while modal every key press returns true here instead of going through the
            // base handling.
            if (IsModal) {
                return true;
            } else {
                return base.OnKeyPressed(key, repetition);
            }
        }

        #endregion


        #region Methods

        public void HideAndClose()
        {
            // Disabling first takes the box out of use for the length of the fade; the control is
            // destroyed only in the AnimationFinished callback.
            IsEnabled = false;

            var service = Environment.Services.GetService<IAnimationService>();
            service.StartAnimation(
                new SingleTargetAnimation(0.0f, 0.1f),
                Properties.Get(UIControl.OpacityPropertyMeta))
                    .AnimationFinished += (s, e) => {
                        Destroy(); 
            };
        }

        #endregion
    }
}
