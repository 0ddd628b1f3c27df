/*
 * Presents the gameplay options panel with a back button, a title and two checkboxes that write
 * straight into GlobalSettings the moment they are toggled. Each toggle sets stuffChanged, and
 * leaving through the back button or Escape calls Save only if something changed, then raises
 * ReturnClicked. Visibility follows opacity, so fading the panel to zero hides it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.Localization;
using QuaviBex.Audio;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
	class OptionsGameMenu : UIControl
	{
		public event EventHandler<EventArgs> ReturnClicked;

		private Button backButton;
		/// <summary>
		/// Set by either checkbox handler and cleared after saving, so leaving without toggling
		/// anything skips Save.
		/// </summary>
		private bool stuffChanged;

		public OptionsGameMenu()
		{
			Style = "Menu";

			Width = 1000f;
			Height = 600f;

			HorizontalAlignment = HorizontalAlignment.Center;
			VerticalAlignment = VerticalAlignment.Center;

			// Hides the control once its coerced opacity reaches 0 and shows it for any positive
			// value, so fade animations also switch visibility.
			Properties.Get<float>(OpacityPropertyMeta).Changed += (s, e) => IsVisible = e.CoercedValue > 0f;
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			backButton = new Button();
			backButton.Content = new TextBlock(L.Get(LK.BACK));
			backButton.Style = "SmallButton";
			backButton.Click += OnReturnClicked;
			backButton.PressedEvent = "UI/MainMenu_Return";
			backButton.HorizontalAlignment = HorizontalAlignment.Left;
			backButton.VerticalAlignment = VerticalAlignment.Bottom;
			Children.Add(backButton);

			var title = new TextBlock(L.Get(LK.OPTIONS_MENU_GAMEPLAY));
			title.Font = "Button";
			title.HorizontalAlignment = HorizontalAlignment.Center;
			title.VerticalAlignment = VerticalAlignment.Top;
			title.Margin = new Vector4(0);
			Children.Add(title);

			// Menu

			var vContainer = new StackPanel();
			vContainer.HorizontalAlignment = HorizontalAlignment.Stretch;
			vContainer.Margin = new Vector4(0, 40, 0, 0);
			
			// Hints
			var hintsOption = new OptionControl(L.Get(LK.OPTIONS_SHOW_HINTS));
			// The checkbox starts from the stored setting, and hints receives the same object
			// placed as content so its change event can be hooked below.
			var hints = hintsOption.Content = new CheckBox { IsChecked = GlobalSettings.Instance.Hints.Hints };
			hintsOption.ContentStyle = "OptionCheckbox";
			vContainer.VisualChildren.Add(hintsOption);
			hints.Properties.Get<bool>(ToggleButton.IsCheckedPropertyMeta).Changed += (s, e) =>
			{
				stuffChanged = true;
				// If the value is changed from false to true, reset the hint counters so totally new hints will appear
				if (!GlobalSettings.Instance.Hints.Hints && e.CoercedValue)
				{
					GlobalSettings.Instance.Hints.HintsIntro = true;
					GlobalSettings.Instance.Hints.HintForest = true;
					GlobalSettings.Instance.Hints.HintDesert = true;
					GlobalSettings.Instance.Hints.HintSwamp = true;
					GlobalSettings.Instance.Hints.HintForestAmba = true;
					GlobalSettings.Instance.Hints.HintDesertAmba = true;
					GlobalSettings.Instance.Hints.HintSwampAmba = true;
					GlobalSettings.Instance.Hints.HintSymbiosis1 = true;
					GlobalSettings.Instance.Hints.HintNomad = true;
					GlobalSettings.Instance.Hints.HintTrans1 = true;
					GlobalSettings.Instance.Hints.HintDevelopments = true;
					GlobalSettings.Instance.Hints.HintAwe = true;
					GlobalSettings.Instance.Hints.HintAspects = true;
					GlobalSettings.Instance.Hints.HintDanger = true;
					GlobalSettings.Instance.Hints.HintDoSomething = true;
				}
				// Written only after the check above, which needs the old value to detect a
				// false-to-true change.
				GlobalSettings.Instance.Hints.Hints = e.CoercedValue;
			};

			// Spoiler tooltips
			var spoilerOption = new OptionControl(L.Get(LK.OPTIONS_SHOW_SPOILER_TOOLTIPS));
			var spoilerTooltips = spoilerOption.Content = new CheckBox { IsChecked = GlobalSettings.Instance.Gameplay.SpoilerTooltips };
			spoilerOption.ContentStyle = "OptionCheckbox";
			vContainer.VisualChildren.Add(spoilerOption);
			spoilerTooltips.Properties.Get<bool>(ToggleButton.IsCheckedPropertyMeta).Changed += (s, e) =>
				{
					stuffChanged = true;
					GlobalSettings.Instance.Gameplay.SpoilerTooltips = e.CoercedValue;
				};

			Children.Add(vContainer);
		}

		private void OnReturnClicked(object sender, EventArgs e)
		{
			// Both the back button and Escape route through here, so this is the single place
			// toggled settings get persisted.
			if (stuffChanged)
			{
				GlobalSettings.Instance.Save();
				stuffChanged = false;
			}

			ReturnClicked(sender, e);
		}

		protected override bool OnKeyPressed(Keys key, bool repetition)
		{
			// Reacts only when this menu is the active, enabled and visible one and the key is not
			// a held repeat, so one press returns once.
			if (this.IsVirtualActive() && ActualIsEnabled && ActualIsVisible && key == Keys.Escape && !repetition)
			{
				OnReturnClicked(this, EventArgs.Empty);

				// Escape bypasses the button, whose PressedEvent plays this same sound on clicks,
				// so it is played here explicitly.
				var audioManager = Environment.Services.GetService<AudioManager>();
				audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return", 1f);
				return true;
			}

			// Other keys are reported unhandled.
			return false;
		}
	}
}
