/*
 * Shows a language picker made of a carousel with one entry per supported language, a back button
 * and a text line that warns a restart is needed. OnLoad builds the controls and preselects the
 * entry that matches the saved language. Changing the selection marks the language as overridden
 * and shows the restart notice. The chosen language is only written when the menu is left by the
 * back button or Escape; both paths save the global settings and raise ReturnClicked.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using QuaviBex.UI.Controls;
using Reus.Localization;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.Input;
using QuaviBex.UI;
using Steamworks;

namespace Reus.MainMenu {
	/// <summary>
	/// This class lets the player choose the interface language
	/// </summary>
	internal class LanguageMenu : UIControl {


		private Button backButton;
		private Button crowdInButton;
        /// <summary>
        /// Its entries run in the same order as Languages, one per pair.
        /// </summary>
        private Carousel languageCarousel;
		

		private RichTextBlock restartText;
		private bool needsRestart;

		private bool changesWereMade;

		/// <summary> Occurs when the return button is clicked. </summary>
		public event EventHandler<EventArgs> ReturnClicked;

		CheckBox vsyncCheckBox;
        
        /// <summary>
        /// Pairs of language code and display name. The carousel is filled in this order and
        /// OnReturnClicked maps the selected index back into this array, so the order and count of
        /// the two must match.
        /// </summary>
        private KeyValuePair<string, string>[] Languages = new KeyValuePair<string, string>[] { 
            new KeyValuePair<string, string>("en", "English"),
            new KeyValuePair<string, string>("es-ES", "Español"),
            new KeyValuePair<string, string>("fr", "Français"),
            new KeyValuePair<string, string>("it", "Italiano"),
            new KeyValuePair<string, string>("nl", "Nederlands"),
            new KeyValuePair<string, string>("pt-BR", "Português Brasil."),
            new KeyValuePair<string, string>("de", "Deutsch"),
            new KeyValuePair<string, string>("ru", "русский"),
            new KeyValuePair<string, string>("zh-CN", "简体中文"),
        };


		/// <summary>
		/// Initializes a new instance of the <see cref="Reus.MainMenu.LanguageMenu"/> class.
		/// </summary>
		public LanguageMenu() {
			Style = "Menu";
			Width = 1000;
			Height = 690;
			HorizontalAlignment = HorizontalAlignment.Center;
			VerticalAlignment = VerticalAlignment.Center;
			// Visible only while opacity is above zero.
			this.Properties.Get(OpacityPropertyMeta).Changed += delegate(object s, GamePropertyEventArgs<float> e) {
				this.IsVisible = e.CoercedValue > 0;
			};
		}



		protected override void OnLoad() {
			base.OnLoad();

			this.backButton = new Button();
			this.backButton.Content = new TextBlock(LK.Back.Localize());
			this.backButton.Style = "SmallButton";
			// The back button saves the selected language before raising ReturnClicked.
			this.backButton.Click += this.OnReturnClicked;
			this.backButton.PressedEvent = "UI/MainMenu_Return";

			this.backButton.HorizontalAlignment = HorizontalAlignment.Left;
			this.backButton.VerticalAlignment = VerticalAlignment.Bottom;

			this.Children.Add(this.backButton);

            TextBlock title = new TextBlock(LK.LanguageMenuTitle.Localize());
            title.Font = "Button";
            title.HorizontalAlignment = HorizontalAlignment.Center;
            title.VerticalAlignment = VerticalAlignment.Top;
            title.Margin = new Vector4(0, 0, 0, 0);
            this.Children.Add(title);

            StackPanel optionPanel = new StackPanel();
            optionPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            optionPanel.Margin = new Vector4(0, 40, 0, 0);


            OptionControl optionControl = new OptionControl(LK.Language.Localize());

            this.languageCarousel = new Carousel();

            optionControl.ContentStyle = "Carousel";
            optionControl.Content = this.languageCarousel;
            this.languageCarousel.IsEnabled = true;


            // Starts empty, and AddRestartText relies on that to show the notice only once.
            restartText = new RichTextBlock("");
            restartText.Font = "Button";
            restartText.VerticalAlignment = VerticalAlignment.Center;
            restartText.HorizontalAlignment = HorizontalAlignment.Center;
            restartText.WrapText = true;
            restartText.Width = 900;
            this.Children.Add(restartText);

            foreach (KeyValuePair<string, string> pair in Languages)
            {
                TextBlock titleTextBlock = new TextBlock(pair.Value);

                titleTextBlock.Font = "Button";
                titleTextBlock.VerticalAlignment = VerticalAlignment.Center;
                titleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;

                this.languageCarousel.VisualChildren.Add(titleTextBlock);

                // Selects the entry whose code equals the saved language; if none matches, the
                // carousel keeps its default index.
                if (GlobalSettings.Instance.Language.Language == pair.Key)
                {
                    this.languageCarousel.SelectedChildIndex = this.languageCarousel.VisualChildren.Count - 1;
                }
            }

            // Attached after preselection, so only changes made by the player show the restart
            // notice.
            languageCarousel.Properties.Get(Carousel.SelectedChildIndexPropertyMeta).Changed += delegate
            {
                AddRestartText();
            };


            optionPanel.VisualChildren.Add(optionControl);
            
            
            this.Children.Add(optionPanel);
		}

        private void AddRestartText()
        {
            // Marks the language as chosen by the player on every selection change, even if the
            // player goes back to the original entry.
            GlobalSettings.Instance.Language.Overridden = true;

            // The notice is set only while the text is still empty, so later changes do not reset
            // it.
            if (restartText.Text == "")
            {
                restartText.Text =  LK.LanguageRestartRequired.Localize();
            }
        }

		private void OnReturnClicked(object sender, EventArgs e) {
			
            // Writes the code at the carousel's index, for example index 2 gives fr, then saves,
            // even when the selection did not change.
            GlobalSettings.Instance.Language.Language = Languages[languageCarousel.SelectedChildIndex].Key;
            GlobalSettings.Instance.Save();

            // Raising the event lets the owning menu handle navigation away from this screen.
            this.ReturnClicked(sender, e);
		}

		

		private void OnCrowdin() {
			Steam.ActivateWebPage("http://crowdin.net/project/reus/invite?d=INVITE_CODE");
		}

		

		protected override bool OnKeyPressed(Keys key, bool repetition) {
			if (this.IsVirtualActive() && this.ActualIsEnabled && this.ActualIsVisible && key == Keys.Escape && !repetition) {
				// Escape takes the same path as the back button, so the selected language is saved
				// here as well.
				this.OnReturnClicked(this, EventArgs.Empty);

				AudioManager audio = Environment.Services.GetService<AudioManager>();
				audio.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return");

				return true;
			}
			else {
				return false;
			}
		}
	}
}
