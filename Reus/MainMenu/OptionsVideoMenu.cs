/*
 * Builds the video options menu and turns its choices into graphics device changes and saved
 * settings. OnLoad creates a resolution carousel, fullscreen, v-sync and MSAA checkboxes, and an
 * aspect ratio carousel, each preset from the global video settings. Carousel entries carry their
 * values in each TextBlock's Tag, and OnApply casts them back, so OnLoad must run before Apply is
 * pressed. OnApply pushes differing values into the graphics device manager, writes every choice
 * to the global settings, and calls ApplyChanges only if the manager changed. Leaving by the back
 * button or Escape saves the settings if Apply ran since the last save, then raises ReturnClicked.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Localization;
using Reus.Settings.View;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
	/// <inheritdoc />
	/// <summary>
	///		The top-level control for the "options / video" menu.
	/// </summary>
	internal class OptionsVideoMenu : UIControl
	{
		private Button backButton;
		private Button applyButton;
		private CheckBox fullscreenCheckbox;
		private CheckBox msaaCheckbox;
		/// <summary>
		/// Set by every Apply, even one that changed nothing, and cleared once OnReturnClicked has
		/// saved.
		/// </summary>
		private bool changesWereMade;

		public event EventHandler<EventArgs> ReturnClicked;

		/// <summary>
		/// A width and height pair; a zero or negative value in either one means automatic, which
		/// OnApply resolves to the desktop size.
		/// </summary>
		private class Resolution
		{
			public int Width { get; private set; }

			public int Height { get; private set; }

			public bool IsAutomatic
			{
				get { return Width <= 0 || Height <= 0; }
			}

			public Resolution(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public Resolution(DisplayMode mode)
			{
				Width = mode.Width;
				Height = mode.Height;
			}
		}

		/// <summary>
		/// Label and float ratio for an aspect choice; for example (16, 9) gives the text "16:9"
		/// and an Aspect of about 1.778, while the parameterless form means automatic and uses -1.
		/// </summary>
		private class AspectRatio
		{
			public string Text { get; private set; }

			public float Aspect { get; private set; }

			public AspectRatio(int width, int height)
			{
				Text = String.Format("{0}:{1}", width, height);
				Aspect = (float)width / height;
			}

			public AspectRatio()
			{
				Text = L.Get(LK.MainMenuOptionsResolutionAspectAutomatic);
				Aspect = -1f;
			}
		}

		/// <summary>
		/// Array order is carousel order, so automatic comes first.
		/// </summary>
		private static readonly AspectRatio[] SupportedAspectRatios =
		{
			new AspectRatio(),
			new AspectRatio(4, 3),
			new AspectRatio(16, 9),
			new AspectRatio(16, 10)
		};

		private CheckBox vsyncCheckBox;

		private Carousel aspectRatioCarousel;

		private Carousel resolutionCarousel;

		public OptionsVideoMenu()
		{
			Style = "Menu";
			Width = 1000;
			Height = 690;
			HorizontalAlignment = HorizontalAlignment.Center;
			VerticalAlignment = VerticalAlignment.Center;

			// Hides the control once its opacity reaches zero and shows it again at any positive
			// opacity.
			Properties.Get(OpacityPropertyMeta).Changed += (s, e) => IsVisible = e.CoercedValue > 0;
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// Back button
			backButton = new Button
			{
				Content = new TextBlock(L.Get(LK.MainMenuTxtBack)),
				Style = "SmallButton",
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Bottom
			};
			backButton.Click += OnReturnClicked;
			backButton.PressedEvent = "UI/MainMenu_Return";
			Children.Add(backButton);

			// Apply button
			applyButton = new Button
			{
				Content = new TextBlock(L.Get(LK.MainMenuOptionsApply)),
				Style = "SmallButton",
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Bottom
			};
			applyButton.Click += (s, e) => OnApply();
			Children.Add(applyButton);

			// Label
			var label = new TextBlock(L.Get(LK.MainMenuOptionsVideo))
			{
				Font = "Button",
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Vector4(0, 0, 0, 0)
			};
			Children.Add(label);

			// Resolution stack panel
			var stackPanel = new StackPanel
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				Margin = new Vector4(0, 40, 0, 0)
			};
			var resolutionOption = new OptionControl(L.Get(LK.MainMenuOptionsResolution));

			resolutionCarousel = new Carousel();
			resolutionOption.ContentStyle = "Carousel";
			resolutionOption.Content = resolutionCarousel;
			// Resolution is only chosen in fullscreen, matching OnApply, which sets the back
			// buffer from it only when fullscreen is checked.
			resolutionCarousel.IsEnabled = Settings<VideoSettings>.Global.Fullscreen;

			// Resolution entries
			var automatic = new TextBlock(L.Get(LK.MainMenuOptionsResolutionAutomatic))
			{
				Font = "Button",
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Center,
				Tag = new Resolution(0, 0)
			};
			resolutionCarousel.VisualChildren.Add(automatic);
			// Automatic stays selected unless a listed mode matches the saved size below.
			resolutionCarousel.SelectedChildIndex = 0;

			// Keeps Color-format modes from 1024x720 up to 4096x4096, ordered by pixel count; for
			// example 1280x1024 (1,310,720 pixels) comes before 1920x1080 (2,073,600).
			var modes = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes
				.Where(mode => mode.Format == SurfaceFormat.Color)
				.Where(mode => mode.Width >= 1024 && mode.Height >= 720 && mode.Width <= 4096 && mode.Height <= 4096)
				.OrderBy(mode => mode.Width * mode.Height);

			foreach (var mode in modes)
			{
				var text = new TextBlock(String.Format("{0}x{1}", mode.Width, mode.Height))
				{
					Font = "Button",
					VerticalAlignment = VerticalAlignment.Center,
					HorizontalAlignment = HorizontalAlignment.Center,
					Tag = new Resolution(mode)
				};

				resolutionCarousel.VisualChildren.Add(text);

				// A saved size is only matched when automatic is off; if several entries match,
				// the last one added stays selected.
				if (mode.Width == Settings<VideoSettings>.Global.DesiredBackbufferWidth &&
					mode.Height == Settings<VideoSettings>.Global.DesiredBackbufferHeight &&
					!Settings<VideoSettings>.Global.UseAutomaticBackBufferSize)
				{
					resolutionCarousel.SelectedChildIndex = resolutionCarousel.VisualChildren.Count - 1;
				}
			}

			stackPanel.VisualChildren.Add(resolutionOption);

			// Fullscreen checkbox
			var fullscreenOption = new OptionControl(L.Get(LK.MainMenuOptionsResolutionFullscreen));
			var fullscreenCheck = new CheckBox
			{
				IsChecked = Settings<VideoSettings>.Global.Fullscreen
			};
			// Keeps the resolution carousel's enabled state in step with the checkbox before Apply
			// is pressed.
			fullscreenCheck.Click += (s, e) => resolutionCarousel.IsEnabled = fullscreenCheck.IsChecked;
			fullscreenOption.Content = fullscreenCheckbox = fullscreenCheck;
			fullscreenOption.ContentStyle = "OptionCheckbox";
			stackPanel.VisualChildren.Add(fullscreenOption);

			// V-sync checkbox
			var vsyncOption = new OptionControl(L.Get(LK.MainMenuOptionsResolutionVsync));
			vsyncOption.Content = vsyncCheckBox = new CheckBox { IsChecked = Settings<VideoSettings>.Global.SynchronizeWithVerticalRetrace };
			vsyncOption.ContentStyle = "OptionCheckbox";
			stackPanel.VisualChildren.Add(vsyncOption);

			// Preferred aspect ratio
			var aspectRatioOption = new OptionControl(L.Get(LK.MainMenuOptionsResolutionAspect));
			aspectRatioCarousel = new Carousel();
			aspectRatioOption.ContentStyle = "Carousel";
			aspectRatioOption.Content = aspectRatioCarousel;

			foreach (var ratio in SupportedAspectRatios)
			{
				var text = new TextBlock(ratio.Text)
				{
					Font = "Button",
					VerticalAlignment = VerticalAlignment.Center,
					HorizontalAlignment = HorizontalAlignment.Center,
					Tag = ratio.Aspect
				};

				aspectRatioCarousel.VisualChildren.Add(text);

				// A saved ratio of zero or less selects the automatic entry; other values need
				// exact float equality, which holds because the saved value is written from this
				// same Tag in OnApply. With no match the first entry stays selected.
				if ((Settings<VideoSettings>.Global.DesiredAspectRatio <= 0 && ratio.Aspect <= 0) || ratio.Aspect == Settings<VideoSettings>.Global.DesiredAspectRatio)
					aspectRatioCarousel.SelectedChildIndex = aspectRatioCarousel.VisualChildren.Count - 1;
			}

			// MSAA
			var msaaOption = new OptionControl(L.Get(LK.MainMenuOptionsMSAA));
			msaaOption.Content = msaaCheckbox = new CheckBox { IsChecked = Settings<VideoSettings>.Global.PreferMultisampling };
			msaaOption.ContentStyle = "OptionCheckbox";
			// Added before the aspect ratio option, so MSAA appears above it even though it is
			// built afterwards.
			stackPanel.VisualChildren.Add(msaaOption);

			stackPanel.VisualChildren.Add(aspectRatioOption);
			Children.Add(stackPanel);
		}

		/// <summary>
		///     Called when the menu is closed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void OnReturnClicked(object sender, EventArgs e)
		{
			if (changesWereMade)
			{
				// Writes to disk only when Apply has run since the last save.
				GlobalSettings.Instance.Save();
				changesWereMade = false;
			}

			ReturnClicked(sender, e);
		}

		/// <summary>
		///     Applies the changes that have been made.
		/// </summary>
		private void OnApply()
		{
			var manager = Application.Instance.GraphicsDeviceManager;
			var reinitializeGraphics = false;
			var wasFullscreen = manager.IsFullScreen;
            var fullscreenEnabled = fullscreenCheckbox.IsChecked;
            var vsync = vsyncCheckBox.IsChecked;

            // The Tag holds the Resolution set when the entries were built in OnLoad.
            var resolution = (Resolution)resolutionCarousel.SelectedChild.Tag;
			// Automatic turns into the desktop mode; on a 2560x1440 desktop a 0x0 entry gives a
			// 2560x1440 back buffer.
			var actualResolution = resolution.IsAutomatic ? new Resolution(Application.Instance.DesktopDisplayMode) : resolution;

			if (fullscreenEnabled)
			{
				// The chosen resolution only reaches the manager in fullscreen; in windowed mode
				// the back buffer size comes from the steps further below.
				if (manager.PreferredBackBufferWidth != actualResolution.Width || manager.PreferredBackBufferHeight != actualResolution.Height)
				{
					manager.PreferredBackBufferWidth = actualResolution.Width;
					manager.PreferredBackBufferHeight = actualResolution.Height;
					reinitializeGraphics = true;
				}
			}

			if (manager.SynchronizeWithVerticalRetrace != vsync)
			{
				manager.SynchronizeWithVerticalRetrace = vsync;
				reinitializeGraphics = true;
			}

			// When leaving fullscreen, the windowed size is set before the toggle so the switch
			// uses it.
			if (manager.IsFullScreen != fullscreenEnabled)
			{
				if (!fullscreenEnabled)
				{
					manager.PreferredBackBufferWidth = Application.Instance.WindowedWidth;
					manager.PreferredBackBufferHeight = Application.Instance.WindowedHeight;
				}

				manager.IsFullScreen = fullscreenEnabled;
				reinitializeGraphics = true;
			}

			if (manager.PreferMultiSampling != msaaCheckbox.IsChecked)
			{
				manager.PreferMultiSampling = msaaCheckbox.IsChecked;
				reinitializeGraphics = true;
			}

			// Stores the selected entry, not the resolved one, so automatic is kept as 0x0 and
			// resolves again the next time; the carousel value is stored even while fullscreen is
			// off.
			Settings<VideoSettings>.Global.DesiredBackbufferWidth = resolution.Width;
			Settings<VideoSettings>.Global.DesiredBackbufferHeight = resolution.Height;
			Settings<VideoSettings>.Global.Fullscreen = fullscreenEnabled;
			// Unboxes the float Tag; automatic stores -1.
			Settings<VideoSettings>.Global.DesiredAspectRatio = (float)aspectRatioCarousel.SelectedChild.Tag;
			Settings<VideoSettings>.Global.PreferMultisampling = msaaCheckbox.IsChecked;
			Settings<VideoSettings>.Global.SynchronizeWithVerticalRetrace = vsync;

			// All changes above go through one ApplyChanges call.
			if (reinitializeGraphics)
				manager.ApplyChanges();

			// True only when switching from fullscreen to windowed; a second ApplyChanges then
			// resizes the back buffer to the desktop size.
			if (wasFullscreen != fullscreenEnabled && !fullscreenEnabled)
			{
				// Maximized: the window fills the desktop.
				manager.PreferredBackBufferWidth = Application.Instance.DesktopDisplayMode.Width;
				manager.PreferredBackBufferHeight = Application.Instance.DesktopDisplayMode.Height;
				manager.ApplyChanges();
            }

			// Marks the settings for saving when the menu is left, whatever was changed.
			changesWereMade = true;
		}

		protected override bool OnKeyPressed(Microsoft.Xna.Framework.Input.Keys key, bool repetition)
		{
            // Acts only on a first Escape press while this menu is active, enabled and visible; it
            // calls OnReturnClicked directly, so the back button's pressed sound is played here by
            // hand. Returning true marks the key as handled.
            if (this.IsVirtualActive() && ActualIsEnabled && ActualIsVisible && key == Microsoft.Xna.Framework.Input.Keys.Escape && !repetition)
            {
                OnReturnClicked(this, EventArgs.Empty);
                var audioManager = Environment.Services.GetService<AudioManager>();
                audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return", 1);
                return true;
            }

            return false;
		}
	}
}
