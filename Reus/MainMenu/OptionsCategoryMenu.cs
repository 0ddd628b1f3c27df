/*
 * Builds the options hub: a column of buttons that opens the game, video and audio sub-menus, plus
 * end-credits, credits, language and return entries. OnLoad finds the nearest
 * VirtualScreenCollection ancestor and creates the three sub-menus beside this control. It then
 * switches screens through that collection, and each sub-menu's ReturnClicked shows this hub
 * again. Return, Escape and end credits are raised as this class's own events, while
 * CreditsClicked and LanguageClicked hook straight onto their buttons. When InGame is true, the
 * end-credits and credits buttons are hidden.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Reus.Controller;
using Reus.Localization;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
    internal class OptionsCategoryMenu : UIControl
    {
        public OptionsCategoryMenu(bool inGame)
        {
            this.InGame = inGame;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;
            this.Properties.Get<float>(OpacityPropertyMeta).Changed += (s, e) => this.IsVisible = (e.CoercedValue > 0);
        }

        /// <summary>
        /// Read only in OnLoad, so changing it after loading does not update which buttons are
        /// visible.
        /// </summary>
        public bool InGame { get; set; }

        protected override void OnLoad()
        {
            base.OnLoad();

            var panel = new StackPanel
            {
                Style = "ButtonStack",
            };

            // Walks up the parents until it reaches a VirtualScreenCollection. The control must be
            // loaded inside such a tree: if no ancestor matches, the walk reaches a null parent
            // and throws.
            var parent = (UIControl)this.Parent;
            while (!(parent is VirtualScreenCollection))
            {
                parent = (UIControl)parent.Parent;
            }

            this.screenCollection = (VirtualScreenCollection)parent;

            this.gameBtn = new Button()
            {
                Content = new TextBlock(L.Get(LK.Common_Options_Game)),
            };
            // The lambda reads gameMenu when clicked, so the sub-menus created at the end of
            // OnLoad are in place by then.
            this.gameBtn.Click += (s, e) => this.screenCollection.Show(this.gameMenu);
            panel.VisualChildren.Add(this.gameBtn);

            this.videoBtn = new Button()
            {
                Content = new TextBlock(L.Get(LK.Common_Options_Video))
            };
            this.videoBtn.Click += (s, e) => this.screenCollection.Show(this.videoMenu);
            panel.VisualChildren.Add(this.videoBtn);

            this.audioBtn = new Button()
            {
                Content = new TextBlock(L.Get(LK.Common_Options_Audio))
            };
            this.audioBtn.Click += (s, e) => this.screenCollection.Show(this.audioMenu);
            panel.VisualChildren.Add(this.audioBtn);

            // Shown only outside a game and only when LockedUnlocks has no entries left.
            this.endMovieBtn = new Button()
            {
                Content = new TextBlock(L.Get(LK.Common_Options_EndCredits)),
                IsVisible = Singleton<UnlockManager>.Instance.LockedUnlocks.Length == 0 && !InGame,
            };
            this.endMovieBtn.Click += (s, e) => this.EndMovieClicked(this, EventArgs.Empty);
            panel.VisualChildren.Add(this.endMovieBtn);

            // No click handler is set here; subscribers arrive through the CreditsClicked event.
            this.creditosBtn = new Button()
            {
                Content = new TextBlock(L.Get(LK.Common_Options_Credits)),
                IsVisible = !InGame,
            };
            panel.VisualChildren.Add(this.creditosBtn);

            this.languageBtn = new Button()
            {
                Content = new TextBlock(L.Get(LK.Language_Language))
            };
            panel.VisualChildren.Add(this.languageBtn);

            this.returnBtn = new Button()
            {
                Content = new TextBlock(L.Get(LK.Common_MainMenu)),
            };
            this.returnBtn.Click += (s, e) => this.ReturnClicked(s, e);
            this.returnBtn.PressedEvent = "UI/MainMenu_Return";
            panel.VisualChildren.Add(this.returnBtn);

            this.Children.Add(panel);

            // Each sub-menu is added under this control's parent, beside it, and its return brings
            // the screen collection back to this hub.
            this.videoMenu = new OptionsVideoMenu();
            this.videoMenu.ReturnClicked += (s, e) => this.screenCollection.Show(this);
            this.Parent.Children.Add(this.videoMenu);

            this.audioMenu = new OptionsAudioMenu();
            this.audioMenu.ReturnClicked += (s, e) => this.screenCollection.Show(this);
            this.Parent.Children.Add(this.audioMenu);

            this.gameMenu = new OptionsGameMenu();
            this.gameMenu.ReturnClicked += (s, e) => this.screenCollection.Show(this);
            this.Parent.Children.Add(this.gameMenu);
        }

        public event EventHandler<EventArgs> ReturnClicked;

        public event EventHandler<EventArgs> EndMovieClicked;

        /// <summary>
        /// The accessor forwards to the button's Click, so it needs OnLoad to have run first;
        /// before that, creditosBtn is null and subscribing throws.
        /// </summary>
        public event EventHandler<EventArgs> CreditsClicked
        {
            add { this.creditosBtn.Click += value; }
            remove { this.creditosBtn.Click -= value; }
        }

        public event EventHandler<EventArgs> LanguageClicked
        {
            add { this.languageBtn.Click += value; }
            remove { this.languageBtn.Click -= value; }
        }

        /// <summary>
        /// Escape acts only when this screen is active, enabled and visible, and only on a first
        /// press. It raises ReturnClicked directly, which is safe with no subscribers, and plays
        /// the return sound by hand because no button is clicked.
        /// </summary>
        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            if (this.IsVirtualActive() &&
                this.ActualIsEnabled &&
                this.ActualIsVisible &&
                key == Keys.Escape &&
                repetition == false)
            {
                this.ReturnClicked?.Invoke(this, EventArgs.Empty);

                var audio = this.Environment.Services.GetService<AudioManager>();
                audio.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return");

                return true;
            }

            return false;
        }

        private Button gameBtn;
        private Button videoBtn;
        private Button languageBtn;
        private Button audioBtn;
        private Button returnBtn;
        private Button creditosBtn;
        private Button endMovieBtn;
        /// <summary>
        /// Set in OnLoad and used by every screen switch the buttons and sub-menus trigger.
        /// </summary>
        private VirtualScreenCollection screenCollection;
        private OptionsVideoMenu videoMenu;
        private OptionsAudioMenu audioMenu;
        private OptionsGameMenu gameMenu;
    }
}
