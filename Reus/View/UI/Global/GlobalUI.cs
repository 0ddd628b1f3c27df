/*
 * Builds the planet's top-of-screen overlay: a time-limit bar, a nomad progress bar with a glowing
 * roaming indicator, a prosperity portrait, a row of advertised unlock icons, and four buttons
 * that each open one list (civilizations, challenges, wars, ambassadors). OnLoad creates every
 * child control, wires button clicks and collection changes, then subscribes to planet property
 * events that OnUnload must detach again. Prosperity, trigger and nomad changes all funnel into
 * SetNomadProgress, which recomputes the bar and decides whether ShowNomadRoamingIndicator plays
 * its in or out animation. ToggleListView keeps at most one list open at a time, tracked by the
 * currentListControl and currentActiveButton pair. OnUpdate refreshes the time bar and its tooltip
 * every frame.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Settings.View;
using Reus.View.UI.Controls;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Collections;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using HorizontalAlignment = QuaviBex.UI.HorizontalAlignment;
using Image = QuaviBex.UI.Controls.Image;
using VerticalAlignment = QuaviBex.UI.VerticalAlignment;

namespace Reus.View.UI.Global
{
    public class GlobalUI : UIControl, IRepresentation<Planet>
    {
        private readonly Planet planet;
        /// <summary>
        /// Passed to each list's collection control so items can post user actions; this class
        /// never uses it directly.
        /// </summary>
        private readonly UserActionPump actionPump;
        private IAnimationService animationService;
        private UIControl portrait;
        private FancyButton cityButton;
        private FancyButton challengeButton;
        private FancyButton warButton;
        private FancyButton ambassadorButton;
        private UIControl civilizations;
        private UIControl challenges;
        private UIControl wars;
        private UIControl ambassadors;
        private TextBlock civCountText;
        private TextBlock challengeCountText;
        private TextBlock warCountText;
        private TextBlock ambassadorCountText;
        /// <summary>
        /// Paired with currentActiveButton; both are null when no list is open and are set and
        /// cleared together in ToggleListView.
        /// </summary>
        private UIControl currentListControl;
        private FancyButton currentActiveButton;
        private Dictionary<string, string> tooltips;
        private ProgressBar timeProgress;
        private ProgressBar nomadProgress;
        private StackPanel unlocksPanel;
        private UIControl nomadGlow;
        private UIControl nomadIcon;
        /// <summary>
        /// Last shown state of the roaming indicator, so ShowNomadRoamingIndicator only starts
        /// animations on a real change and does not restart them on every prosperity event.
        /// </summary>
        private bool isNomadActive;
        private TextureAtlas unlockAtlas;
        /// <summary>
        /// Loaded once in OnLoad and matched by name against the planet's advertised unlocks in
        /// FillUnlockPanel.
        /// </summary>
        private UnlockDescription[] unlockDescriptions;
        private AudioManager audioManager;

        public Planet Model { get { return this.planet; } }

        public GlobalUI(Planet planet, UserActionPump actionPump)
        {
            // Only the style and references are set here; children are built in OnLoad, where the
            // environment's services are available.
            this.Style = "GlobalUI";
            this.planet = planet;
            this.actionPump = actionPump;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            // Services are read from the environment, so this method needs the control to be
            // attached to an environment before it runs.
            var contentManager = this.Environment.Services.GetService<ContentManager>();

            this.audioManager = this.Environment.Services.GetService<AudioManager>();
            this.unlockDescriptions = contentManager.Load<UnlockDescription[]>("Settings/View/UnlocksI18n");
            this.unlockAtlas = contentManager.Load<TextureAtlas>("Textures/Icons/Achievements/Icons");
            this.animationService = this.Environment.Services.GetService<IAnimationService>();

            this.nomadGlow = new UIControl
            {
                Style = "GlobalUI.Portrait.Nomad.Glow",
                RenderTransformOrigin = new Vector2(0.5f),
                Margin = new Vector4(304f, 10f, 0f, 0f)
            };
            // The glow is hidden whenever its coerced opacity is zero; HitTest skips invisible
            // children, so a faded glow neither draws nor blocks clicks.
            this.nomadGlow.Properties.Get<float>(UIControl.OpacityPropertyMeta).Changed +=
                (s, e) => this.nomadGlow.IsVisible = e.CoercedValue > 0;
            this.nomadGlow.Opacity = 0f;
            this.Children.Add(this.nomadGlow);

            // Maximum and Value are both in seconds of game time; OnUpdate later overrides
            // IsVisible every frame using HasTimeLimit.
            this.timeProgress = new ProgressBar
            {
                Style = "GlobalUI.Time",
                Maximum = (float)planet.TimeLimit.TotalSeconds,
                Value = (float)planet.GameTime.TotalSeconds,
                IsVisible = this.Model.GameMode == GameMode.Era
            };
            this.Children.Add(this.timeProgress);

            this.nomadProgress = new ProgressBar
            {
                Style = "GlobalUI.Nomad"
            };
            this.Children.Add(this.nomadProgress);

            // Each list container starts disabled and only becomes enabled while it is the open
            // list in ToggleListView.
            this.civilizations = new ListContainerControl
            {
                Children =
                {
                    new CityCollectionUI(this.Model.Civilizations, actionPump)
                }
            };
            this.civilizations.IsEnabled = false;
            this.Children.Add(this.civilizations);

            this.challenges = new ListContainerControl
            {
                Children =
                {
                    new CivChallengeCollection(this.Model.Challenges, actionPump)
                }
            };
            this.challenges.IsEnabled = false;
            this.Children.Add(this.challenges);

            this.wars = new ListContainerControl
            {
                Children =
                {
                    new WarCollectionUI(this.Model.Wars, actionPump)
                }
            };
            this.wars.IsEnabled = false;
            this.Children.Add(this.wars);

            this.ambassadors = new ListContainerControl
            {
                Children =
                {
                    new AmbassadorCollection(this.Model.Ambassadors, actionPump)
                }
            };
            this.ambassadors.IsEnabled = false;
            this.Children.Add(this.ambassadors);

            // The portrait refreshes its own text and tooltip from prosperity events; it does not
            // depend on the handlers of this class.
            this.portrait = new ProsperityImage(this.Model, this.tooltips) { Style = "GlobalUI.Portrait" };
            this.Children.Add(this.portrait);

            // The list containers must exist before these click handlers run, since each handler
            // passes its container to ToggleListView.
            this.cityButton = new FancyButton { Style = "GlobalUI.Button.City" };
            this.cityButton.Click += (s, e) => this.ToggleListView(this.cityButton, this.civilizations);
            Children.Add(this.cityButton);

            ((UIControl)this.civilizations.Children[0]).Children.CollectionChanged += (s, e) => EnableDisableCityButton();

            // Button state follows the children of the first child of each container, so it
            // updates whenever the shown item controls change, while the handlers themselves read
            // counts from the model.
            this.challengeButton = new FancyButton { Style = "GlobalUI.Button.Challenge" };
            this.challengeButton.Click += (s, e) => this.ToggleListView(this.challengeButton, this.challenges);
            Children.Add(this.challengeButton);

            ((UIControl)this.challenges.Children[0]).Children.CollectionChanged += (s, e) => EnableDisableChallengeButton();

            this.warButton = new FancyButton { Style = "GlobalUI.Button.War" };
            ((UIControl)this.wars.Children[0]).Children.CollectionChanged += (s, e) => EnableDisableWars();
            this.warButton.Click += (s, e) => this.ToggleListView(this.warButton, this.wars);
            Children.Add(this.warButton);

            this.ambassadorButton = new FancyButton { Style = "GlobalUI.Button.Ambassador" };
            this.ambassadorButton.Click += (s, e) => this.ToggleListView(this.ambassadorButton, this.ambassadors);
            Children.Add(this.ambassadorButton);

            ((UIControl)this.ambassadors.Children[0]).Children.CollectionChanged += (s, e) => EnableDisableAmbassadors();

            // Each count TextBlock is assigned inside its holder, so the EnableDisable methods can
            // reach the holder through the TextBlock's Parent to show or hide the badge.
            var civTextHolder = new ContentControl
            {
                Style = "GlobalUI.Button.Count.Holder",
                Content = this.civCountText = new TextBlock()
            };
            this.cityButton.Children.Add(civTextHolder);

            var challengeTextHolder = new ContentControl
            {
                Style = "GlobalUI.Button.Count.Holder",
                Content = this.challengeCountText = new TextBlock()
            };
            this.challengeButton.Children.Add(challengeTextHolder);

            var warTextHolder = new ContentControl
            {
                Style = "GlobalUI.Button.Count.Holder",
                Content = this.warCountText = new TextBlock()
            };
            this.warButton.Children.Add(warTextHolder);

            var ambassadorTextHolder = new ContentControl
            {
                Style = "GlobalUI.Button.Count.Holder",
                Content = this.ambassadorCountText = new TextBlock()
            };
            this.ambassadorButton.Children.Add(ambassadorTextHolder);

            // These run only after the count TextBlocks exist, because each one writes the count
            // text and toggles the badge's visibility.
            this.EnableDisableCityButton();
            this.EnableDisableChallengeButton();
            this.EnableDisableAmbassadors();
            this.EnableDisableWars();

            this.CreateUnlockPanel(contentManager);

            this.nomadIcon = new UIControl
            {
                Style = "GlobalUI.Portrait.Nomad",
                RenderTransformOrigin = new Vector2(0.5f),
                Margin = new Vector4(345f, 47f, 0f, 0f)
            };
            // Same visibility rule as the glow: zero opacity hides the icon.
            this.nomadIcon.Properties.Get<float>(UIControl.OpacityPropertyMeta).Changed += (s, e) => this.nomadIcon.IsVisible = e.CoercedValue > 0;
            this.nomadIcon.Opacity = 0f;
            this.Children.Add(this.nomadIcon);
            // Passing false sets the starting state without animation or the alert sound, so a
            // game loaded with a nomad already available does not play the arrival effect.
            this.SetNomadProgress(false);

            // Three different properties share one handler because any of them can change the
            // bar's range, value or indicator.
            planet.PropertyChanged[PlanetProperties.Prosperity] += this.OnProsperityChanged;
            planet.PropertyChanged[PlanetProperties.ProsperityTriggers] += this.OnProsperityChanged;
            planet.PropertyChanged[PlanetProperties.AvailableNomads] += this.OnProsperityChanged;
            planet.PropertyChanged[PlanetProperties.GameMode] += this.OnGameModeChanged;
            planet.PropertyChanged[PlanetProperties.AdvertisedUnlocks] += this.OnAdvertisedUnlocksChanged;
            this.planet.Civilizations.CollectionChanged += this.OnCivCollectionChanged;
        }

        private void OnAdvertisedUnlocksChanged(object sender, PropertyChangedEventArgs<PlanetProperties> e)
        {
            this.FillUnlockPanel();
        }

        private void CreateUnlockPanel(ContentManager contentManager)
        {
            this.unlocksPanel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Vector4(395f, 1f, 0f, 0f) };
            Children.Add(this.unlocksPanel);

            this.FillUnlockPanel();
        }

        private void FillUnlockPanel()
        {
            this.unlocksPanel.VisualChildren.Clear();

            // A null list leaves the panel empty after the clear above.
            if (this.planet.AdvertisedUnlocks == null)
                return;

            // The inner join keeps the order of the advertised names, compares names ignoring
            // case, drops names with no matching description and repeats an icon when a name
            // appears twice.
            var unlocks = this.planet.AdvertisedUnlocks.Join(
                this.unlockDescriptions, 
                s => s, 
                u => u.Name, 
                (s, u) => u, 
                StringComparer.OrdinalIgnoreCase);

            foreach (var unlockDesc in unlocks)
            {
                // The tooltip uses the bold markup format with a line break; a null DisplayName
                // falls back to the raw Name instead of a localized string.
                var unlockImage = new Image
                {
                    Width = 48,
                    Height = 48,
                    Style = "Image",
                    ToolTip =
                        String.Format("[Bold:{0}]\\n{1}",
                            unlockDesc.DisplayName == null ? unlockDesc.Name : L.Get(LHelper.Parse(unlockDesc.DisplayName)),
                            L.Get(LHelper.Parse(unlockDesc.Description))),
                    Margin = new Vector4(4, 4, 0, 4)
                };

                TextureAtlasSprite sprite = null;

                // A blank icon name or one missing from the atlas falls back to the atlas sprite
                // named "unknown".
                if (unlockDesc == null ||
                    String.IsNullOrWhiteSpace(unlockDesc.Icon) ||
                    !this.unlockAtlas.Sprites.TryGet(unlockDesc.Icon, out sprite))
                {
                    sprite = this.unlockAtlas.Sprites["unknown"];
                }

                // Picks the detail level sized closest for the 48 by 48 image and uses its texture
                // and source rectangle.
                var optimalLod = sprite.GetOptimalLODLevel(unlockImage.Width, unlockImage.Height);

                unlockImage.Texture = optimalLod.Texture;
                unlockImage.SourceRectangle = optimalLod.SourceRectangle;

                this.unlocksPanel.VisualChildren.Add(unlockImage);
            }
        }

        private void OnGameModeChanged(object sender, PropertyChangedEventArgs<PlanetProperties> e)
        {
            // Only applies to this event; OnUpdate sets the time bar's visibility from
            // HasTimeLimit on the next frame.
            this.timeProgress.IsVisible = this.planet.GameMode == GameMode.Era;
            this.unlocksPanel.IsVisible = this.planet.GameMode == GameMode.Era;
        }

        private void OnCivCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetNomadProgress();
        }

        private void OnProsperityChanged(object sender, PropertyChangedEventArgs<PlanetProperties> e)
        {
            this.SetNomadProgress();
        }

        /// <summary>
        /// Three cases set the bar range: full when there are no civilizations or a nomad is
        /// already available, empty when the level is past the last trigger, and otherwise the span
        /// between the previous trigger and the next. Example: triggers 10, 25, 50, level 1,
        /// prosperity 18 gives Minimum 10, Maximum 25, Value 18 and the "18 of 25" style tooltip.
        /// </summary>
        private void SetNomadProgress(bool animate = true)
        {
            var level = this.Model.ProsperityLevel;
            // Copied to an array once so the branch test below can use Length.
            var prosperityTriggers = this.Model.ProsperityTriggers.ToArray();

            if (this.Model.Civilizations.Count == 0 || this.Model.AvailableNomads > 0)
            {
                this.nomadProgress.Minimum = 0;
                this.nomadProgress.Maximum = 1;
                this.nomadProgress.Value = 1;
                this.nomadProgress.ToolTip = L.Get(LK.NomadProgressFullTooltip, (int)this.Model.Prosperity);
            }
            else if (level >= prosperityTriggers.Length)
            {
                // Value 0 of 1 keeps the bar empty; the tooltip is left as it was.
                this.nomadProgress.Minimum = 0;
                this.nomadProgress.Maximum = 1;
                this.nomadProgress.Value = 0;
            }
            else
            {
                // At level 0 the bar starts at zero instead of at a previous trigger.
                this.nomadProgress.Minimum = level > 0 
                    ? this.Model.ProsperityTriggers.ElementAt(level - 1) 
                    : 0;
                this.nomadProgress.Maximum = level <= this.Model.ProsperityTriggers.Count() - 1 
                    ? this.Model.ProsperityTriggers.ElementAt(level) 
                    : this.nomadProgress.Minimum;
                this.nomadProgress.Value = this.Model.Prosperity;
                this.nomadProgress.ToolTip = this.nomadProgress.Value >= this.nomadProgress.Maximum
                    ? L.Get(LK.NomadProgressFullTooltip, (int)this.Model.Prosperity)
                    : L.Get(LK.NomadProgressTooltip, (int)this.Model.Prosperity, (int)this.nomadProgress.Maximum);
            }

            // The indicator shows when there are no civilizations or the bar is full; in the
            // past-last-trigger case the value is 0 of 1, so it stays hidden unless no
            // civilizations exist.
            this.ShowNomadRoamingIndicator(this.Model.Civilizations.Count == 0 || this.nomadProgress.Value >= this.nomadProgress.Maximum, animate);
        }

        private void ShowNomadRoamingIndicator(Boolean show, Boolean animate = true)
        {
            // Nothing happens when the requested state equals the current one.
            if (this.isNomadActive == show)
                return;

            if (this.isNomadActive && !show)
            {
                // Hiding always animates, whatever the animate flag says: the glow fades to zero
                // opacity (which also makes it invisible) and the icon shrinks to zero scale over
                // 0.2 seconds. SnapshotAndReplace starts from the current value, so an interrupted
                // show animation is taken over smoothly.
                this.animationService.StartAnimation(
                    new SingleTargetAnimation(0f, 0.2f, new QuadraticEase(EasingMode.Out)), 
                    this.nomadGlow.Properties.Get<float>(UIControl.OpacityPropertyMeta),
                    new SnapshotAndReplace());

                this.animationService.StartAnimation(
                    new Vector2TargetAnimation(Vector2.Zero, 0.2f, new QuadraticEase(EasingMode.Out)),
                    this.nomadIcon.Properties.Get<Vector2>(UIControl.RenderScalePropertyMeta),
                    new SnapshotAndReplace());

                this.isNomadActive = false;
            }
            else if (!this.isNomadActive && show)
            {
                if (animate)
                {
                    // The show animation runs 0.7 seconds: the glow fades in, the icon shrinks
                    // from three times its size to normal while fading in, and the alert sound
                    // plays once.
                    this.animationService.StartAnimation(
                        new SingleFromToAnimation(0f, 1f, 0.7f, new QuadraticEase(EasingMode.Out)),
                        this.nomadGlow.Properties.Get<float>(UIControl.OpacityPropertyMeta));

                    this.animationService.StartAnimation(
                        new Vector2FromToAnimation(new Vector2(3f), new Vector2(1f), 0.7f, new QuadraticEase(EasingMode.Out)),
                        this.nomadIcon.Properties.Get<Vector2>(UIControl.RenderScalePropertyMeta));

                    this.animationService.StartAnimation(
                        new SingleFromToAnimation(0f, 1f, 0.7f, new QuadraticEase(EasingMode.Out)),
                        this.nomadIcon.Properties.Get<float>(UIControl.OpacityPropertyMeta));

                    this.audioManager.PlayEventFireAndForget("GNT_Sounds", @"Alerts/NewNomad", 1.0f);
                }
                else
                {
                    // Without animation the final values are set at once; setting opacity to 1
                    // also makes both controls visible through their opacity handlers.
                    this.nomadIcon.RenderScale = Vector2.One;
                    this.nomadIcon.Opacity = 1;
                    this.nomadGlow.Opacity = 1;
                }

                this.isNomadActive = true;
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // The assignment both sets the bar's visibility and tests it, so the tooltip is only
            // rebuilt while a time limit exists.
            if (this.timeProgress.IsVisible = Model.HasTimeLimit)
            {
                this.timeProgress.Value = (float)Model.GameTime.TotalSeconds;

                var timeLeft = String.Empty;
                var remaining = this.Model.TimeLimit - this.Model.GameTime;

                if (remaining < TimeSpan.Zero)
                {
                    // Here remaining is negative, so for example 5.3 seconds past the limit gives
                    // Ceiling of -5.3, which is -5, and the value passed is 55.
                    timeLeft = L.Get(LK.TimeLimitExpiredForTooltip, 60 + Math.Ceiling(remaining.TotalSeconds));
                }
                else if (remaining.Hours > 0)
                {
                    // Hours is the hour component of the span, formatted with the minutes and
                    // seconds as two-digit fields, for example 01:05:09.
                    timeLeft = String.Format("{0:00}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                }
                else if (remaining.Minutes > 0)
                {
                    timeLeft = String.Format("{0:00}:{1:00}", remaining.Minutes, remaining.Seconds);
                }
                else
                {
                    // Under one minute the seconds are written as a number with a singular or
                    // plural word.
                    timeLeft = String.Format("{0} {1}", remaining.Seconds, remaining.Seconds == 1 ? "second" : "seconds");
                }

                this.timeProgress.ToolTip = L.Get(LK.TimeLimitTooltip, timeLeft);
            }
        }

        /// <summary>
        /// If the wars list is open when its last war goes away, calling ToggleListView with the
        /// same button closes it and clears the open-list pair.
        /// </summary>
        private void EnableDisableWars()
        {
            this.warButton.IsEnabled = this.Model.Wars.Count > 0;

            if (!this.warButton.IsEnabled && this.currentActiveButton == this.warButton)
                this.ToggleListView(this.warButton, this.wars);

            this.warCountText.Text = string.Format("{0}", Model.Wars.Count);
            ((UIControl)this.warCountText.Parent).IsVisible = this.warButton.IsEnabled;
        }

        private void EnableDisableAmbassadors()
        {
            this.ambassadorButton.IsEnabled = this.Model.Ambassadors.Count > 0;

            if (!this.ambassadorButton.IsEnabled && this.currentActiveButton == this.ambassadorButton)
                this.ToggleListView(this.ambassadorButton, this.ambassadors);

            this.ambassadorCountText.Text = this.Model.Ambassadors.Count.ToString(CultureInfo.InvariantCulture);
            ((UIControl)this.ambassadorCountText.Parent).IsVisible = this.ambassadorButton.IsEnabled;
        }

        private void EnableDisableChallengeButton()
        {
            // Only challenges that are neither completed nor failed count, both for enabling the
            // button and for the badge number below.
            this.challengeButton.IsEnabled =
                this.Model.Challenges.Any(
                    c => c.State != CivChallengeState.Completed && c.State != CivChallengeState.Failed);

            if (!this.challengeButton.IsEnabled && this.currentActiveButton == this.challengeButton)
                this.ToggleListView(this.challengeButton, this.challenges);

            this.challengeCountText.Text =
                this.Model.Challenges.Count(
                    c => c.State != CivChallengeState.Completed && c.State != CivChallengeState.Failed).ToString(CultureInfo.InvariantCulture);
            ((UIControl)this.challengeCountText.Parent).IsVisible = this.challengeButton.IsEnabled;
        }

        private void EnableDisableCityButton()
        {
            this.cityButton.IsEnabled = this.Model.Civilizations.Count > 0;

            if (!this.cityButton.IsEnabled && this.currentActiveButton == this.cityButton)
                this.ToggleListView(this.cityButton, this.civilizations);

            this.civCountText.Text = Model.Civilizations.Count.ToString(CultureInfo.InvariantCulture);
            ((UIControl)this.civCountText.Parent).IsVisible = Model.Civilizations.Count > 0;
        }

        /// <summary>
        /// Closes whatever list is open, then opens the requested one unless it was the open one.
        /// Example: with cities open, clicking wars fades the city list out over 0.1 seconds, then
        /// after a 0.2 second delay fades the war list in and slides it from 50 pixels left;
        /// clicking cities again only closes it and leaves both fields null.
        /// </summary>
        private void ToggleListView(FancyButton btn, UIControl control)
        {
            // This clip targets opacity 1 and is used below to fade the newly opened list in.
            var fadeOut = new SingleTargetAnimation(1, 0.1f, new QuadraticEase());

            float delay = 0f;
            if (this.currentActiveButton != null)
            {
                this.animationService.StartAnimation(
                    new SingleTargetAnimation(0, 0.1f, new QuadraticEase()),
                    this.currentListControl.Properties.Get<float>(UIControl.OpacityPropertyMeta), 
                    new SnapshotAndReplace());

                this.animationService.StartAnimation(
                    new Vector2TargetAnimation(new Vector2(-50, 0), 0.1f, new QuadraticEase()),
                    this.currentListControl.Properties.Get<Vector2>(UIControl.RenderTranslationPropertyMeta), 
                    new SnapshotAndReplace());
                
                this.currentActiveButton.IsActive = false;
                // The delay lets the old list finish leaving before the new one appears; with
                // nothing open the new list starts at once.
                delay = 0.2f;
                
                // The closing list stops taking input as soon as it starts fading out.
                this.currentListControl.IsEnabled = false;
            }

            if (btn != null && this.currentActiveButton != btn)
            {
                this.animationService.StartAnimation(
                    new AnimationClip<float>(fadeOut) { Delay = TimeSpan.FromSeconds(delay) }, 
                    control.Properties.Get<float>(UIControl.OpacityPropertyMeta),
                    new SnapshotAndReplace());
                
                this.animationService.StartAnimation(
                    new AnimationClip<Vector2>(
                        new Vector2FromToAnimation(new Vector2(-50, 0), new Vector2(0, 0), 0.1f, new QuadraticEase())) 
                        { Delay = TimeSpan.FromSeconds(delay) }, 
                    control.Properties.Get<Vector2>(UIControl.RenderTranslationPropertyMeta));

                btn.IsActive = true;
            }

            // Toggling the same button twice yields null for both fields, which marks that no list
            // is open.
            this.currentListControl = control == this.currentListControl ? null : control;
            this.currentActiveButton = btn == this.currentActiveButton ? null : btn;

            if (this.currentListControl != null)
                this.currentListControl.IsEnabled = true;
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            // Mirrors every subscription made in OnLoad so the planet does not keep calling into
            // an unloaded control.
            this.planet.PropertyChanged[PlanetProperties.Prosperity] -= this.OnProsperityChanged;
            this.planet.PropertyChanged[PlanetProperties.ProsperityTriggers] -= this.OnProsperityChanged;
            this.planet.PropertyChanged[PlanetProperties.AvailableNomads] -= this.OnProsperityChanged;
            this.planet.PropertyChanged[PlanetProperties.GameMode] -= this.OnGameModeChanged;
            this.planet.PropertyChanged[PlanetProperties.AdvertisedUnlocks] -= this.OnAdvertisedUnlocksChanged;
            this.planet.Civilizations.CollectionChanged -= this.OnCivCollectionChanged;
        }

        public override bool HitTest(UIControl control, Vector2 position)
        {
            // The point is moved into this control's local space before the children test it.
            position = this.RenderTransform.InverseTransformPoint(position);

            // Only visible children can be hit, so empty parts of the overlay let clicks through
            // to whatever lies beneath.
            return this.Children.OfType<UIControl>().Any(c => c.IsVisible && c.HitTest(control, position));
        }

        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            // Every press that reaches this control is reported as handled.
            return true;
        }

        /// <summary>
        /// Shows the planet's prosperity as a whole number on the portrait, with a tooltip that
        /// sums population, wealth and technology over all civilizations.
        /// </summary>
        private class ProsperityImage : UIControl
        {
            private readonly Planet model;
            private readonly Dictionary<string, string> tooltips;
            private TextBlock prosperityText;

            public ProsperityImage(Planet model, Dictionary<string, string> tooltips)
            {
                this.model = model;
                this.tooltips = tooltips;
            }

            protected override void OnLoad()
            {
                // Subscribed before the text exists; prosperity events raised during the rest of
                // this method would reach OnProsperityChanged while prosperityText is still null.
                this.model.PropertyChanged[PlanetProperties.Prosperity] += OnProsperityChanged;

                this.ToolTip = this.BuildProsperityTooltip();

                this.prosperityText = new TextBlock(((int)this.model.Prosperity).ToString())
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Font = "MissionTitle",
                    DrawDropShadow = true
                };

                this.Children.Add(this.prosperityText);

                // Foreground is set after the TextBlock is added to the children.
                this.prosperityText.Foreground = Color.White;

                base.OnLoad();
            }

            protected override void OnUnload()
            {
                base.OnUnload();
                // Detaches the handler added in OnLoad.
                this.model.PropertyChanged[PlanetProperties.Prosperity] -= this.OnProsperityChanged;
            }

            private void OnProsperityChanged(object sender, PropertyChangedEventArgs<PlanetProperties> e)
            {
                this.ToolTip = this.BuildProsperityTooltip();
                this.prosperityText.Text = ((int)this.model.Prosperity).ToString();
            }

            private String BuildProsperityTooltip()
            {
                // Each total is summed over all civilizations first and then truncated to an int,
                // so fractions from different civilizations add up before being dropped.
                var civPopulation = (int)this.model.Civilizations.Sum(c => c.Population);
                var wealth = (int)this.model.Civilizations.Sum(c => c.Wealth);
                var tech = (int)this.model.Civilizations.Sum(c => c.Technology);

                return L.Get(LK.ProsperityTooltip,
                    (int)this.model.Prosperity,
                    (int)this.model.MaxProsperity,
                    civPopulation,
                    wealth,
                    tech);
            }
        }
    }
}
