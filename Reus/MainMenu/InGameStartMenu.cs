namespace Reus.MainMenu {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Reus.Controller;
    using Reus.Localization;
    using QuaviBex.Animation;
    using QuaviBex.Animation.Easing;
    using QuaviBex.Animation.Transitions;
    using QuaviBex.Audio;
    using QuaviBex.Game;
    using QuaviBex.UI;
    using QuaviBex.UI.Controls;
    using System;

    /// <summary>
    /// The in-game menu.
    /// </summary>
    internal class InGameStartMenu : StackPanel {
        /// <summary>
        /// The controller.
        /// </summary>
        private readonly PlanetController controller;
        /// <summary>
        /// Save game button.
        /// </summary>
        private Button saveGameBtn;
        /// <summary>
        /// Load game button.
        /// </summary>
        private Button loadGameBtn;
        /// <summary>
        /// Options button.
        /// </summary>
        private Button optionsBtn;
        /// <summary>
        /// Quit to menu button.
        /// </summary>
        private Button quitToMenuBtn;
        /// <summary>
        /// Quit to desktop button.
        /// </summary>
        private Button quitToDekstopBtn;
        /// <summary>
        /// Return button.
        /// </summary>
        private Button returnBtn;
        /// <summary>
        /// Main window.
        /// </summary>
        private StackPanel control;
        /// <summary>
        /// Wiki button.
        /// </summary>
        private Button wikiBtn;
        /// <summary>
        /// The quit confirmation dialog.
        /// </summary>
        public ConfirmDialog quitPanel;
        /// <summary>
        /// Unlocks button.
        /// </summary>
        private Button unlocksBtn;
        /// <summary>
        /// Panel holding the extra buttons.
        /// </summary>
        private StackPanel buttonPanelExtra;

        /// <summary>
        /// Triggers when the return button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> ReturnClicked;
        /// <summary>
        /// Triggers when the save game button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> SaveClicked;
        /// <summary>
        /// Triggers when the load game button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> LoadClicked;
        /// <summary>
        /// Triggers when the options button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> OptionsClicked;
        /// <summary>
        /// Triggers when the unlocks button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> UnlocksClicked;
        /// <summary>
        /// Triggers when the quit to menu button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> QuitToMenuClicked;
        /// <summary>
        /// Triggers when the quit to desktop button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> QuitToDesktopClicked;
        /// <summary>
        /// Triggers when the wiki button has been clicked.
        /// </summary>
        public event EventHandler<EventArgs> WikiClicked;

        /// <summary>
        /// The optional function to determine whether a quit-without-save question should be displayed or not.
        /// </summary>
        public Func<bool> RequiresQuitWithoutSavingQuestion { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InGameStartMenu" /> class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        public InGameStartMenu(PlanetController controller) {
            this.controller = controller;
            VerticalAlignment = VerticalAlignment.Center;
            HorizontalAlignment = HorizontalAlignment.Center;
            Orientation = Orientation.Vertical;
            // Coerce a NaN opacity to fully opaque so the menu never ends up with an undefined
            // opacity and disappears.
            Properties.Get(OpacityPropertyMeta).Changed += (s, e) => {
                if (Single.IsNaN(e.CoercedValue)) {
                    e.CoercedValue = 1.0f;
                }
            };

        }

        /// <summary>
        /// Raises the <see cref="E:QuaviBex.UI.Controls.Control.Load" /> event.
        /// </summary>
        protected override void OnLoad() {
            // Children are built on load rather than in the constructor, so controller.Planet and
            // Gameplay are read at that point.
            base.OnLoad();
            control = new StackPanel {
                Style = "ButtonStack",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            returnBtn = new Button {
                Content = new TextBlock(L.Get(LK.Mm_Return)),
                PressedEvent = "UI/MainMenu_Return"
            };
            // The lambda reads ReturnClicked when the click happens, so handlers added after
            // OnLoad still receive it.
            returnBtn.Click += (s, e) => ReturnClicked(s, e);
            control.VisualChildren.Add(returnBtn);

            // Save and load exist only outside TitanMode. In that mode saveGameBtn and loadGameBtn
            // stay null.
            if (!controller.Planet.Settings.TitanMode) {
                saveGameBtn = new Button {
                    Content = new TextBlock(L.Get(LK.Mm_Save)),
                    Margin = new Vector4(4, 14, 4, 4)
                };
                saveGameBtn.Click += (s, e) => SaveClicked(s, e);
                // Saving is possible only when Episode is negative. Any episode value of 0 or more
                // shows the button disabled.
                saveGameBtn.IsEnabled = controller.Gameplay.Episode < 0;
                control.VisualChildren.Add(saveGameBtn);

                loadGameBtn = new Button {
                    Content = new TextBlock(L.Get(LK.Mm_Load)),
                    Margin = controller.Planet.Settings.TitanMode ? new Vector4(4, 14, 4, 4) : new Vector4(4, 4, 4, 4)
                };
                loadGameBtn.Click += (s, e) => LoadClicked(s, e);
                control.VisualChildren.Add(loadGameBtn);
            }

            // A top margin of 14 instead of 4 sets options apart from the group above. The quit
            // buttons use the same gap.
            optionsBtn = new Button {
                Content = new TextBlock(L.Get(LK.Mm_Options)),
                Margin = new Vector4(4, 14, 4, 4)
            };
            optionsBtn.Click += (s, e) => OptionsClicked(s, e);
            control.VisualChildren.Add(optionsBtn);

            unlocksBtn = new Button {
                Content = new TextBlock(L.Get(LK.Mm_Unlocks)),
            };
            unlocksBtn.Click += (s, e) => UnlocksClicked(s, e);
            control.VisualChildren.Add(unlocksBtn);

            // In TitanMode a second, smaller line is added under the label through RichTextBlock
            // markup.
            quitToMenuBtn = new Button {
                ContentStyle = "RichButtonText",
                Content = new RichTextBlock(
                    controller.Planet.Settings.TitanMode
                    ? L.Get(LK.Mm_QuitToMenu) + "\\n[Small:Also, save]"
                    : L.Get(LK.Mm_QuitToMenu)
                ),
                Margin = new Vector4(4, 14, 4, 4)
            };
            quitToMenuBtn.Click += OnQuitToMenu;
            control.VisualChildren.Add(quitToMenuBtn);

            quitToDekstopBtn = new Button {
                ContentStyle = "RichButtonText",
                Content = new RichTextBlock(
                    controller.Planet.Settings.TitanMode
                    ? L.Get(LK.Mm_QuitToDesktop) + "\\n[Small:Also, save]"
                    : L.Get(LK.Mm_QuitToDesktop)
                ),
            };
            quitToDekstopBtn.Click += OnQuitToDesktop;
            control.VisualChildren.Add(quitToDekstopBtn);
            Children.Add(control);

            // The wiki button sits in its own stack, 10 below the main buttons, so it must be
            // disabled and faded separately.
            buttonPanelExtra = new StackPanel {
                Style = "ButtonStack",
                Margin = new Vector4(0, 10, 0, 0)
            };
            // The label is the wiki text with a second, smaller line, for example
            // "{Mm_Wiki}\n[Small:{Mm_Wiki2}]".
            wikiBtn = new Button {
                Margin = new Vector4(4, 4, 4, 4),
                ContentStyle = "RichButtonText",
                Content = new RichTextBlock(String.Format("{0}\\n[Small:{1}]", L.Get(LK.Mm_Wiki), L.Get(LK.Mm_Wiki2)))
            };
            wikiBtn.Click += (s, e) => WikiClicked(s, e);
            buttonPanelExtra.VisualChildren.Add(wikiBtn);
            Children.Add(buttonPanelExtra);
        }

        /// <summary>
        /// Called when [quit to menu].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnQuitToMenu(Object sender, EventArgs e) {
            // A missing function counts as "ask". The confirmation is skipped only when a supplied
            // function returns false.
            if (RequiresQuitWithoutSavingQuestion == null || RequiresQuitWithoutSavingQuestion()) {
                // The quit event fires only from the dialog's Confirmed handler. Cancelling raises
                // nothing.
                ShowQuitConfirm(() => QuitToMenuClicked(this, EventArgs.Empty));
            } else {
                QuitToMenuClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when [quit to desktop].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnQuitToDesktop(Object sender, EventArgs e) {
            // Same rule as quitting to the menu: no function, or one that returns true, means the
            // player confirms first.
            if (RequiresQuitWithoutSavingQuestion == null || RequiresQuitWithoutSavingQuestion()) {
                ShowQuitConfirm(() => QuitToDesktopClicked(this, EventArgs.Empty));
            } else {
                QuitToDesktopClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the quit confirm.
        /// </summary>
        /// <param name="confirmed">The confirmed action.</param>
        private void ShowQuitConfirm(Action confirmed) {
            // Disable both button stacks before the dialog appears, so nothing behind it can be
            // clicked and Escape cannot close the menu underneath.
            control.IsEnabled = false;
            buttonPanelExtra.IsEnabled = false;
            // A new dialog is created on each quit request, and quitPanel always points to the
            // latest one.
            quitPanel = new ConfirmDialog(L.Get(LK.Mm_QuitNoSaveTitle));
            quitPanel.Canceled += OnQuitCanceled;
            quitPanel.Confirmed += (s, e) => confirmed();

            // The dialog goes into the parent rather than this panel, so it is laid out beside the
            // menu instead of inside the button stack. The parent must be re-measured to place it.
            Parent.Children.Add(quitPanel);
            VisualParent.InvalidateMeasure();

            IAnimationService animations = Environment.Services.GetService<IAnimationService>();

            // Fade the dialog in to opacity 1 over 0.2 while both stacks dim to 0.2 over the same
            // 0.2. SnapshotAndReplace starts each fade from the current value, so a fade still
            // running is taken over without a jump.
            animations.StartAnimation(
                new SingleTargetAnimation(1, 0.2f, new QuadraticEase(EasingMode.In)),
                quitPanel.Properties.Get(OpacityPropertyMeta),
                new SnapshotAndReplace()
            );
            animations.StartAnimation(
                new SingleTargetAnimation(0.2f, 0.2f, new QuadraticEase(EasingMode.In)),
                control.Properties.Get(OpacityPropertyMeta),
                new SnapshotAndReplace()
            );
            animations.StartAnimation(
                new SingleTargetAnimation(0.2f, 0.2f, new QuadraticEase(EasingMode.In)),
                buttonPanelExtra.Properties.Get(OpacityPropertyMeta),
                new SnapshotAndReplace()
            );
        }

        /// <summary>
        /// Called when [quit canceled].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnQuitCanceled(Object sender, EventArgs e) {
            IAnimationService animations = Environment.Services.GetService<IAnimationService>();

            // Keep this controller so the dialog is destroyed only after its fade-out finishes.
            // Destroying it at once would cut the fade short.
            AnimationController hideQuit = animations.StartAnimation(
                new SingleTargetAnimation(0, 0.2f, new QuadraticEase(EasingMode.In)),
                quitPanel.Properties.Get(OpacityPropertyMeta),
                new SnapshotAndReplace()
            );
            animations.StartAnimation(
                new SingleTargetAnimation(1, 0.2f, new QuadraticEase(EasingMode.In)),
                control.Properties.Get(OpacityPropertyMeta),
                new SnapshotAndReplace()
            );
            animations.StartAnimation(
                new SingleTargetAnimation(1, 0.2f, new QuadraticEase(EasingMode.In)),
                buttonPanelExtra.Properties.Get(OpacityPropertyMeta),
                new SnapshotAndReplace()
            );
            // The dialog being closed is captured when the fade starts, not read when it ends.
            ConfirmDialog closingPanel = quitPanel;
            hideQuit.AnimationFinished += (s, ev) => {
                closingPanel.Destroy();
            };
            // The stacks become usable at once while their opacity is still rising back to 1.
            control.IsEnabled = true;
            buttonPanelExtra.IsEnabled = true;
        }

        /// <summary>
        /// Called when a key is pressed.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="repetition">if set to <c>true</c> the event is caused by a repetition.</param>
        protected override Boolean OnKeyPressed(Keys key, Boolean repetition) {
            // Escape acts only on a fresh press while the menu is active, shown and enabled. It is
            // ignored while the quit dialog is open because ShowQuitConfirm disables control.
            // Held-key repeats are dropped so one press returns only once.
            if (this.IsVirtualActive() && control.IsEnabled && ActualIsVisible && ActualIsEnabled && !repetition && key == Keys.Escape) {
                ReturnClicked(this, EventArgs.Empty);
                AudioManager audioManager = Environment.Services.GetService<AudioManager>();
                // The keyboard path skips returnBtn, so it plays the same sound the button uses as
                // its PressedEvent.
                audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return", 1);
                // Returning true marks the key as handled. The false path leaves Escape to other
                // handlers.
                return true;
            }
            return false;
        }
    }
}
