/*
 * Shows the planet's current mission as a title, wrapped text, a row of hint buttons and a Next
 * button that is visible and enabled only while the mission reports HasNext. The Mission property
 * is the single switch point: setting it unhooks the old mission, fades the panel only when going
 * between no mission and a mission, and refills the controls through Initialize. A click-here
 * sound marks the Next button becoming available, and it repeats every 30 seconds of planet game
 * time while the button stays available.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Missions;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Missions
{
    public class MissionUI : UIControl
    {
        private readonly Planet planet;
        private readonly UserActionPump actionPump;
        private readonly UserActionPump uiActionPump;

        private AudioManager audioManager;

        private TextBlock titleText;
        private RichTextBlock missionText;
        private StackPanel hintPanel;
        private Button nextButton;

        private Mission mission;

        private TimeSpan lastClickHerePlaytime;
        private TimeSpan issuedTime;

        public override string VisualState
        {
            get
            {
                return (mission == null || !mission.HasNext) ? "Default" : "Enabled";
            }
        }

        public MissionUI(Planet planet, UserActionPump actionPump, UserActionPump uiActionPump)
        {
            this.planet = planet;
            this.actionPump = actionPump;
            this.uiActionPump = uiActionPump;

            Style = "MissionUI";

            // Ties visibility to opacity, so a fade down to zero hides the control and any
            // positive opacity shows it. OnLoad relies on this to hide the panel by setting
            // Opacity to 0 when there is no mission.
            Properties.Get<float>(OpacityPropertyMeta).Changed += (s, e) => IsVisible = e.CoercedValue > 0f;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            audioManager = Environment.Services.GetService<AudioManager>();

            var textBlockContainer = new StackPanel();
            textBlockContainer.HorizontalAlignment = HorizontalAlignment.Stretch;
            textBlockContainer.Margin = new Vector4(0f, 0f, 0f, 20f);
            textBlockContainer.Padding = new Vector4(5f, 5f, 5f, 5f);

            titleText = new TextBlock();
            titleText.Font = "MissionTitle";
            titleText.Margin = new Vector4(0f, 0f, 0f, 5f);

            textBlockContainer.VisualChildren.Add(titleText);

            missionText = new RichTextBlock();
            missionText.Font = "Game";
            missionText.LineSpacingExtra = 2f;
            missionText.WrapText = true;

            textBlockContainer.VisualChildren.Add(missionText);

            Children.Add(textBlockContainer);

            nextButton = new Button();
            nextButton.HorizontalAlignment = HorizontalAlignment.Right;
            nextButton.VerticalAlignment = VerticalAlignment.Bottom;
            nextButton.Content = new TextBlock()
            {
                Font = "Game",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = "Next"
            };
            nextButton.ContentStyle = "TextBlock";
            nextButton.Style = "MissionUI.Next";
            nextButton.Click += OnNextButtonClicked;

            Children.Add(nextButton);

            hintPanel = new StackPanel();
            hintPanel.HorizontalAlignment = HorizontalAlignment.Right;
            hintPanel.VerticalAlignment = VerticalAlignment.Top;

            Children.Add(hintPanel);

            if (planet.Mission == null)
            {
                Opacity = 0f;
            }
            else
            {
                // Assigning through the property rather than the field also fades the panel in and
                // subscribes to the mission.
                Mission = planet.Mission;
            }

            planet.PropertyChanged[PlanetProperties.Mission] += OnMissionChanged;
        }

        private void OnNextButtonClicked(object sender, EventArgs e)
        {
            // The click only queues an action on actionPump and does not change the panel itself.
            actionPump.Queue(new MissionNextClickedAction());
            audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/Next");
            
        }

        private void OnMissionChanged(object sender, PropertyChangedEventArgs<PlanetProperties> e)
        {
            Mission = planet.Mission;
        }

        protected void AddHint(Model.MissionBoard.Hint hint)
        {
            var button = new Button();
            button.Style = "MissionUI.Hint";
            button.ToolTip = hint.Description;
            button.Margin = new Vector4(2f, 0f, 0f, 0f);

            // Every hint gets a button with its description as tooltip. Only an ActionHint that
            // carries an action makes the button do something; that action goes straight to
            // uiActionPump.PumpSingle instead of being queued.
            var actionHint = hint as ActionHint;

            if (actionHint != null && actionHint.Action != null)
            {
                button.Click += (s, e) => 
                    {
                        uiActionPump.PumpSingle(actionHint.Action);
                        audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/QuestionMark");
                    };
            }

            hintPanel.VisualChildren.Add(button);
        }

        private Mission Mission
        {
            get { return mission; }
            // Order matters here. The old mission is unhooked before the field changes, and old is
            // kept to decide the fades: a mission to none fades out, none to a mission fades in,
            // and one mission to another only refills the controls.
            set
            {
                var old = mission;

                if (mission != null)
                {
                    Destroy(mission);
                }

                if (mission != null && value == null)
                {
                    this.FadeOut(0.1f);
                }

                mission = value;

                if (mission != null)
                {
                    Initialize(mission);
                }

                if (old == null && mission != null)
                {
                    this.FadeIn(0.1f);
                }
            }
        }

        private void Initialize(Mission mission)
        {
            titleText.Text = mission.Title;
            missionText.Text = mission.Text;

            nextButton.IsVisible = nextButton.IsEnabled = mission.HasNext;
            // Hints of the previous mission are cleared before the new ones are added.
            hintPanel.VisualChildren.Clear();

            foreach (var hint in mission.Hints)
            {
                AddHint(hint);
            }

            mission.PropertyChanged += OnMissionPropertyChanged;

            // Both timers start at the current planet game time, so the first reminder in OnUpdate
            // comes 30 seconds after the mission is issued.
            issuedTime = planet.GameTime;
            lastClickHerePlaytime = issuedTime;
        }

        private void OnMissionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // old records whether the Next button was visible before this change, so the sound
            // plays only on a change from hidden to visible.
            var old = nextButton.IsVisible;

            // The next button's visibility and enabled state follow HasNext, as in Initialize.
            nextButton.IsVisible = nextButton.IsEnabled = mission.HasNext;

            // More than one second of game time must also have passed since the mission was
            // issued. A mission issued at 100 s that gains HasNext at 100.5 s stays silent; one
            // that gains it at 105 s plays the sound.
            if (!old && nextButton.IsVisible && planet.GameTime - issuedTime > TimeSpan.FromSeconds(1))
            {
                PlayClickHereSound();
            }
        }

        /// <summary>
        /// Resets the reminder timer, so OnUpdate's 30-second count starts again after each play.
        /// </summary>
        private void PlayClickHereSound()
        {
            audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/ClickHere");
            lastClickHerePlaytime = planet.GameTime;
        }

        private void Destroy(Mission mission)
        {
            mission.PropertyChanged -= OnMissionPropertyChanged;
        }

        /// <summary>
        /// Returns true for every mouse press, whatever the button or click count.
        /// </summary>
        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            return true;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Reminder while Next is available: for a mission issued at 100 s with HasNext already
            // true, the sound plays once game time passes 130 s, then after 160 s, and so on.
            if (mission != null && mission.HasNext && planet.GameTime - lastClickHerePlaytime > TimeSpan.FromSeconds(30))
            {
                PlayClickHereSound();
            }

            base.OnUpdate(gameTime);
        }
    }
}
