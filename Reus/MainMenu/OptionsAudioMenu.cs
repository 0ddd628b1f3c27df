/*
 * Shows the audio options screen, where two sliders write music and sound-effect volume straight
 * into AudioSettings.Global. Each change calls AudioSettings.OnGlobalChanged and sets a dirty
 * flag. Leaving by the back button or by Escape goes through OnReturnClicked, which saves
 * GlobalSettings only when that flag is set and then raises ReturnClicked. All controls are built
 * in OnLoad, so the slider fields stay null until the control has loaded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.Localization;
using Reus.Settings.View;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
    internal class OptionsAudioMenu : UIControl
    {
        public OptionsAudioMenu()
        {
            this.Style = "Menu";
            this.Width = 1000;
            this.Height = 600;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;
            // Visibility follows opacity: at 0.3, part way through a fade, the menu stays visible,
            // and only at exactly 0 does IsVisible turn false.
            this.Properties.Get<float>(OpacityPropertyMeta).Changed += (s, e) => this.IsVisible = (e.CoercedValue > 0);
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            backButton = new Button()
            {
                Content = new TextBlock(L.Get(LK.Common_MainMenu)),
                Style = "SmallButton",
            };
            backButton.Click += this.OnReturnClicked;
            backButton.PressedEvent = "UI/MainMenu_Return";
            backButton.HorizontalAlignment = HorizontalAlignment.Left;
            backButton.VerticalAlignment = VerticalAlignment.Bottom;
            this.Children.Add(backButton);

            var title = new TextBlock(L.Get(LK.Common_Title_Audio))
            {
                Font = "Button",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Vector4(0, 0, 0, 0),
            };
            this.Children.Add(title);

            var panel = new StackPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Vector4(0, 40, 0, 0),
            };

            // Music Volume

            var ctrl = new OptionControl(L.Get(LK.Option_MusicVolume));
            ctrl.ContentStyle = "Slider";

            ctrl.Content = this.musicVolumeSlider = new Slider();
            // From 0.50, one small step reaches 0.51 and one large step reaches 0.60, with 1 as
            // the top.
            this.musicVolumeSlider.Maximum = 1f;
            this.musicVolumeSlider.SmallChange = 0.01f;
            this.musicVolumeSlider.LargeChange = 0.10f;
            // The stored volume is assigned before the handler is attached, so filling in the
            // slider neither writes back to the settings nor sets the dirty flag.
            this.musicVolumeSlider.Value = AudioSettings.Global.MusicVolume;
            this.musicVolumeSlider.Properties.Get<float>(Slider.ValuePropertyMeta).Changed += this.OnMusicVolumeChanged;
            panel.VisualChildren.Add(ctrl);

            // Sound volume

            ctrl = new OptionControl(L.Get(LK.Option_SFXVolume));
            ctrl.ContentStyle = "Slider";

            ctrl.Content = this.sfxVolumeSlider = new Slider();
            this.sfxVolumeSlider.Maximum = 1f;
            this.sfxVolumeSlider.SmallChange = 0.01f;
            this.sfxVolumeSlider.LargeChange = 0.10f;
            this.sfxVolumeSlider.Properties.Get<float>(Slider.ValuePropertyMeta).Changed += this.OnSfxVolumeChanged;
            this.sfxVolumeSlider.Value = AudioSettings.Global.SFXVolume;
            panel.VisualChildren.Add(ctrl);
            
            this.Children.Add(panel);
        }

        /// <summary>
        /// Reads the slider's value rather than the event arguments and applies it at once through
        /// OnGlobalChanged; saving is left to OnReturnClicked.
        /// </summary>
        private void OnMusicVolumeChanged(object sender, GamePropertyEventArgs<float> e)
        {
            AudioSettings.Global.MusicVolume = this.musicVolumeSlider.Value;
            AudioSettings.OnGlobalChanged();
            this.stuffChanged = true;
        }

        private void OnSfxVolumeChanged(object sender, GamePropertyEventArgs<float> e)
        {
            AudioSettings.Global.SFXVolume = this.sfxVolumeSlider.Value;
            AudioSettings.OnGlobalChanged();
            this.stuffChanged = true;
        }

        /// <summary>
        /// The flag is cleared after saving, so returning again without moving a slider does not
        /// save twice. The save comes before ReturnClicked, so whatever switches screens runs after
        /// the settings are stored.
        /// </summary>
        private void OnReturnClicked(object sender, EventArgs e)
        {
            if (this.stuffChanged)
            {
                GlobalSettings.Instance.Save();
                this.stuffChanged = false;
            }

            this.ReturnClicked(sender, e);
        }

        /// <summary>
        /// Escape counts only when this is the active virtual screen and is enabled and visible,
        /// and only on a first press, so holding the key does not repeat the return. No button is
        /// clicked here, so the return sound is played by hand.
        /// </summary>
        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            if (this.IsVirtualActive() &&
                this.ActualIsEnabled &&
                this.ActualIsVisible &&
                key == Keys.Escape &&
                repetition == false)
            {
                this.OnReturnClicked(this, EventArgs.Empty);

                var audio = this.Environment.Services.GetService<AudioManager>();
                audio.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return");

                return true;
            }

            return false;
        }

        private Button backButton;
        private Slider musicVolumeSlider;
        private Slider sfxVolumeSlider;
        /// <summary>
        /// Set by either slider handler and cleared after a save.
        /// </summary>
        private bool stuffChanged = false;

        public event EventHandler<EventArgs> ReturnClicked;
    }
}
