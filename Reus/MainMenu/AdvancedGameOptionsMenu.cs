/*
 * Builds the advanced game options panel: a title, a stack of option rows and a back button.
 * OnLoad creates the title and the empty option panel, so PreShow must come after it. PreShow
 * clears that panel and rebuilds it from the GameSettings it receives: one carousel row for planet
 * size, one checkbox row per mode flag, and the back button last. Each row writes its value
 * straight into that GameSettings object through a setter lambda, so there is no separate apply
 * step. The back button and Escape both call Return, which switches the screen collection back to
 * the menu passed to PreShow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using QuaviBex.UI.Controls;
using Reus.Localization;
using Reus.Model;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.Input;
using QuaviBex.UI;

namespace Reus.MainMenu {
	/// <summary>
	/// This class is shown when the game mode is advanced
	/// </summary>
	internal class AdvancedGameOptionsMenu : UIControl {


		/// <summary>
		/// Menu to return to; replaced on each PreShow call.
		/// </summary>
		private GameModeSelectionMenu parentMenu;
		/// <summary>
		/// Settings object the option rows edit in place; it belongs to the caller of PreShow.
		/// </summary>
		private GameSettings advancedSettings;
		private StackPanel optionPanel;
		private Button backButton;


		/// <summary>
		/// Initializes a new instance of the <see cref="Reus.MainMenu.AdvancedGameOptionsMenu"/> class.
		/// </summary>
		public AdvancedGameOptionsMenu() {
			Style = "Menu";
			Width = 1000;
			Height = 850;
			HorizontalAlignment = HorizontalAlignment.Center;
			VerticalAlignment = VerticalAlignment.Center;
			// Ties visibility to opacity, so the menu stops being visible once a fade reaches zero
			// and becomes visible again as soon as opacity rises above it.
			this.Properties.Get(OpacityPropertyMeta).Changed += delegate(object s, GamePropertyEventArgs<float> e) {
				this.IsVisible = e.CoercedValue > 0;
			};
		}

        public void PreShow(GameModeSelectionMenu parentMenu, GameSettings advancedSettings, GameMode gameMode)
        {
            this.parentMenu = parentMenu;
            this.advancedSettings = advancedSettings;

            // Clearing first keeps repeated PreShow calls from stacking duplicate rows. It also
            // removes the back button added in OnLoad, which is why a new one is appended at the
            // end.
            this.optionPanel.VisualChildren.Clear();

            // Planet size uses the localized carousel variant, so its entries show translated
            // names instead of raw enum names.
            this.CreateEnumControlForI18nPlanetSizes(LK.MainMenuAdvancedPlanetSize.Localize(), advancedSettings.PlanetSize, val => { advancedSettings.PlanetSize = val; });
            this.CreateCheckboxControl(LK.MainMenuTitanMode.Localize(), advancedSettings.TitanMode, val => { advancedSettings.TitanMode = val; });
            this.CreateCheckboxControl(LK.MainMenuNoPause.Localize(), advancedSettings.NoPause, val => { advancedSettings.NoPause = val; });
            this.CreateCheckboxControl(LK.MainMenuGodMode.Localize(), advancedSettings.GodMode, val => { advancedSettings.GodMode = val; });
            this.CreateCheckboxControl(LK.MainMenuMaxMode.Localize(), advancedSettings.MaxMode, val => { advancedSettings.MaxMode = val; });
            this.CreateCheckboxControl(LK.MainMenuSpeedMode.Localize(), advancedSettings.SpeedMode, val => { advancedSettings.SpeedMode = val; });
            this.CreateCheckboxControl(LK.MainMenuExplorerMode.Localize(), advancedSettings.ExplorerMode, val => { advancedSettings.ExplorerMode = val; });
            this.CreateCheckboxControl(LK.MainMenuRandomStart.Localize(), advancedSettings.RandomStart, val => { advancedSettings.RandomStart = val; });
            // Added last so the back button sits below every option row in the stack.
            this.CreateBackButton();
        }
        


		protected override void OnLoad() {
			base.OnLoad();

			TextBlock title = new TextBlock(LK.MainMenuAdvancedOptionsTitle.Localize());
			title.Font = "Button";
			title.HorizontalAlignment = HorizontalAlignment.Center;
			title.VerticalAlignment = VerticalAlignment.Top;
			title.Margin = new Vector4(0, 0, 0, 0);
			this.Children.Add(title);

			this.optionPanel = new StackPanel();
			this.optionPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.optionPanel.Margin = new Vector4(0, 40, 0, 0);

			// The first PreShow clears the panel and discards this back button, so it only shows
			// if the menu is displayed before PreShow runs.
			this.CreateBackButton();
			this.Children.Add(this.optionPanel);
		}



		private void CreateBackButton() {
			this.backButton = new Button();
			this.backButton.Content = new TextBlock(LK.Back.Localize());
			this.backButton.Style = "SmallButton";
			// Clicking goes through the same Return path that Escape uses.
			this.backButton.Click += delegate { this.Return(); };
			this.backButton.PressedEvent = "UI/MainMenu_Return";

            this.backButton.HorizontalAlignment = HorizontalAlignment.Left;
            this.backButton.VerticalAlignment = VerticalAlignment.Bottom;

			// The button goes into the option panel rather than into the menu itself, so it is
			// laid out after the option rows.
			this.optionPanel.VisualChildren.Add(this.backButton);
		}



		private void CreateCheckboxControl(string name, bool isChecked, Action<bool> setAction, bool enabled = true) {
			OptionControl optionControl = new OptionControl(name);
			CheckBox checkboxControl = new CheckBox() { IsChecked = isChecked };

			// Reads IsChecked when the checkbox is clicked and hands it to the setter, so the
			// settings object only changes on user interaction and never at creation.
			checkboxControl.Click += (s, e) => { setAction(checkboxControl.IsChecked); };

			optionControl.Content = checkboxControl;
			optionControl.ContentStyle = "OptionCheckbox";
			// Rows are enabled by default; a caller can pass false to show a row that cannot be
			// changed.
			optionControl.IsEnabled = enabled;

			this.optionPanel.VisualChildren.Add(optionControl);
		}



		/// <summary>
		/// Fills a carousel with one entry per value of enum T, labelled with the value's name and
		/// tagged with the value itself.
		/// </summary>
		private void CreateEnumControl<T>(string name, T value, Action<T> setAction) {
			OptionControl optionControl = new OptionControl(name);

			Carousel carouselControl = new Carousel();

			optionControl.ContentStyle = "Carousel";
			optionControl.Content = carouselControl;

		    int selectedIndex = 0;
            // Enum.GetValues returns the values sorted by their underlying numbers, and that order
            // becomes the carousel order.
            foreach (T val in System.Enum.GetValues(typeof(T)))
            {
                TextBlock titleTextBlock = new TextBlock(val.ToString());
             
                titleTextBlock.Font = "Button";
                titleTextBlock.VerticalAlignment = VerticalAlignment.Center;
                titleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                titleTextBlock.Tag = val;

                if (Object.Equals(val, value))
                {
                    // Count before the add is the index this entry will get. If value matches the
                    // third enum value, two entries already exist, so selectedIndex is 2. If
                    // nothing matches, the first entry stays selected.
                    selectedIndex = carouselControl.VisualChildren.Count;
                }
                
                carouselControl.VisualChildren.Add(titleTextBlock);
            }

            // Set before the Changed handler is attached, so the initial selection does not call
            // setAction.
            carouselControl.SelectedChildIndex = selectedIndex;

			carouselControl.Properties.Get(Carousel.SelectedChildIndexPropertyMeta).Changed += delegate {
				// The Tag holds the enum value, so the setter gets the typed value back without
				// parsing the label.
				setAction((T)carouselControl.SelectedChild.Tag);
			};

			this.optionPanel.VisualChildren.Add(optionControl);
		}
        


        /// <summary>
        /// Same as CreateEnumControl, except each label comes from a localization key built from
        /// the value's name.
        /// </summary>
        private void CreateEnumControlForI18nPlanetSizes<T>(string name, T value, Action<T> setAction)
        {
            OptionControl optionControl = new OptionControl(name);

            Carousel carouselControl = new Carousel();

            optionControl.ContentStyle = "Carousel";
            optionControl.Content = carouselControl;

            int selectedIndex = 0;
            foreach (T val in System.Enum.GetValues(typeof(T)))
            {
                // For example, a value named Small would become the key MNA_PLANET_SIZE_SMALL,
                // which is parsed and then localized.
                TextBlock titleTextBlock = new TextBlock(LHelper.Parse("MNA_PLANET_SIZE_" + val.ToString().ToUpper()).Localize());

                titleTextBlock.Font = "Button";
                titleTextBlock.VerticalAlignment = VerticalAlignment.Center;
                titleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                titleTextBlock.Tag = val;

                if (Object.Equals(val, value))
                {
                    selectedIndex = carouselControl.VisualChildren.Count;
                }

                carouselControl.VisualChildren.Add(titleTextBlock);
            }

            carouselControl.SelectedChildIndex = selectedIndex;

            carouselControl.Properties.Get(Carousel.SelectedChildIndexPropertyMeta).Changed += delegate
            {
                setAction((T)carouselControl.SelectedChild.Tag);
            };

            this.optionPanel.VisualChildren.Add(optionControl);
        }



		protected override bool OnKeyPressed(Keys key, bool repetition) {
			// Escape is only handled when this menu's virtual screen is active, enabled and
			// visible, and key repeats are ignored, so holding the key returns only once.
			if (this.IsVirtualActive() && this.ActualIsEnabled && this.ActualIsVisible && key == Keys.Escape && !repetition) {
				this.Return();

				// Escape does not pass through the back button's PressedEvent, so the same return
				// sound is played here.
				AudioManager audio = Environment.Services.GetService<AudioManager>();
				audio.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return");

				// Returning true marks the key as handled.
				return true;
			}
			else {
				return false;
			}
		}



		private void Return() {
			// Assumes this menu's virtual screen belongs to a VirtualScreenCollection; showing
			// parentMenu there switches the display back to it.
			VirtualScreenCollection screens = (VirtualScreenCollection)this.GetVirtualScreen().Parent;
			screens.Show(this.parentMenu);
		}
	}
}
