/*
 * Shows a civilization's danger as a headline number, three band boxes and a progress bar. The
 * constructor only stores the civilization and sizes the panel. OnLoad builds the child controls,
 * fills them once through SetDangerText and SetDangerProgress, and then subscribes OnDangerChanged
 * to three civilization properties, so any change to them refreshes both. OnUnload removes the
 * same three handlers. The child fields stay null until OnLoad has run.
 */
using System.Collections.Generic;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.View.Common;

using Reus.Settings;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Detail.Civilizations
{
    /// <summary>
    /// Properties window displaying a civilizations danger
    /// </summary>
    internal class DangerIndicatorControl : StackPanel
    {
        /// <summary>
        /// Civilization whose danger values are read; it is fixed for the control's lifetime.
        /// </summary>
        private readonly Model.Civilizations.Civilization civ;

        private TextBlock dangerText;
        private ProgressBar dangerProgress;
        /// <summary>
        /// Holds the three band boxes as children 0 to 2, followed by the two number containers.
        /// </summary>
        private UIControl dangerBoxes;

        private Dictionary<string, string> tooltips;

        /// <summary>
        /// Shows the integer part of DangerAcceptance; it is set in SetDangerText.
        /// </summary>
        private TextBlock patrollingState;

        /// <summary>
        /// Shows the integer part of DangerPatrollingLevel.
        /// </summary>
        private TextBlock evilState;

        public DangerIndicatorControl(Model.Civilizations.Civilization civ)
        {
            this.Width = 210;
            this.Orientation = Orientation.Vertical;
            this.HorizontalAlignment = HorizontalAlignment.Center;

            this.civ = civ;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            var cm = this.Environment.Services.GetService<ContentManager>();

            dangerText = new TextBlock()
            {
                Margin = new Vector4(22, -2, 0, 5),
                HorizontalAlignment = HorizontalAlignment.Center,
                Font = "Game",
                Style = "DetailWindow.Civ.DangerText"
            };

            this.VisualChildren.Add(dangerText);

            // The boxes sit 70 units apart, so the three bands span 0 to 210, which matches the
            // panel width of 210.
            dangerBoxes = new UIControl();

            dangerBoxes.Children.Add(new UIControl()
            {
                Style = "DetailWindow.Civ.DangerBox.1",
                ToolTip = L.Get(LK.DangerIndicatorControl_Acceptable),
                X = 0
            });
            dangerBoxes.Children.Add(new UIControl()
            {
                Style = "DetailWindow.Civ.DangerBox.2",
                ToolTip = L.Get(LK.DangerIndicatorControl_Warning),
                X = 70
            });
            dangerBoxes.Children.Add(new UIControl()
            {
                Style = "DetailWindow.Civ.DangerBox.3",
                ToolTip = L.Get(LK.DangerIndicatorControl_Critical),
                X = 140
            });

            // A 30-wide box at X 54, and the one at X 122, centre near 69 and 137. Each threshold
            // number therefore sits close to the box join at 70 or 140 that it belongs to.
            ContentControl patrollingContainer = new ContentControl()
            {
                ContentStyle = "TextBlock",
                X = 54,
                Y = 3,
                Width = 30,
                Height = 16,
                Content = patrollingState = new TextBlock()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Font = "Game",
                    Foreground = Color.White,
                    WrapText = true

                }
            };

            ContentControl evilContainer = new ContentControl()
            {
                ContentStyle = "TextBlock",
                X = 122,
                Y = 3,
                Width = 30,
                Height = 16,
                Content = evilState = new TextBlock()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Font = "Game",
                    Foreground = Color.White,
                    WrapText = true
                }
            };

            // These are added after the three boxes so that indexes 0 to 2, used by
            // SetDangerProgress, still point at the band boxes.
            dangerBoxes.Children.Add(patrollingContainer);
            dangerBoxes.Children.Add(evilContainer);

            this.VisualChildren.Add(dangerBoxes);

            dangerProgress = new ProgressBar()
            {
                Style = "DetailWindow.Civ.DangerProgress"
            };

            this.VisualChildren.Add(dangerProgress);

            // The first fill happens before subscribing, so the control shows current values even
            // if no property ever changes.
            SetDangerText();

            SetDangerProgress();

            // Each of these values moves either the total or a band threshold, so each one
            // triggers a full refresh of the text and the bar.
            civ.PropertyChanged[CivilizationProperties.TotalDanger] += new System.EventHandler<PropertyChangedEventArgs<CivilizationProperties>>(OnDangerChanged);
            civ.PropertyChanged[CivilizationProperties.DangerAcceptance] += new System.EventHandler<PropertyChangedEventArgs<CivilizationProperties>>(OnDangerChanged);
            civ.PropertyChanged[CivilizationProperties.DangerPatrollingLevel] += new System.EventHandler<PropertyChangedEventArgs<CivilizationProperties>>(OnDangerChanged);
        }



        /// <summary>
        /// Picks the band by comparing the total with acceptance and patrolling, and enables only
        /// that band's box. It maps the bar so the value fills the first, middle or last third of
        /// it, matching the band.
        /// </summary>
        private void SetDangerProgress()
        {
            float total = civ.TotalDanger;

            float acceptance = (float)civ.DangerAcceptance;
            float patrolling = (float)civ.DangerPatrollingLevel;
            // Width of the middle band; it is zero or negative when patrolling does not exceed
            // acceptance.
            float range = (patrolling - acceptance);

            // Every box is disabled first, so only the current band's box is left enabled after
            // the call.
            foreach (UIControl dc in dangerBoxes.Children)
            {
                dc.IsEnabled = false;
            }

            // With acceptance 10 and patrolling 20, a total of 5 gives a bar from 0 to 30 with
            // value 5. A total of 15 gives range 10 and a bar from -10 to 20 with value 5, which
            // lies in the middle third.
            if (total < acceptance)
            {

                dangerProgress.Maximum = 3 * acceptance;
                dangerProgress.Minimum = 0;
                dangerProgress.Value = total;
                ((UIControl)dangerBoxes.Children[0]).IsEnabled = true;
            }
            else if (total < patrolling)
            {
                dangerProgress.Maximum = 2 * range;
                dangerProgress.Value = (float)(total - acceptance);
                // Minimum is set in every band, so a previous band's minimum never carries over.
                dangerProgress.Minimum = -range;
                ((UIControl)dangerBoxes.Children[1]).IsEnabled = true;
            }
            else
            {
                dangerProgress.Maximum = (float)(range);
                // With acceptance 10, patrolling 20 and total 25 this gives -20..10 with value 5;
                // the value is shifted by the patrolling level so it lines up with the third third.
                dangerProgress.Minimum = -range * 2;
                dangerProgress.Value = (float)(total - patrolling);
                ((UIControl)dangerBoxes.Children[2]).IsEnabled = true;
            }
        }

        private void OnDangerChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
        {
            SetDangerText();

            SetDangerProgress();
        }

        /// <summary>
        /// Delegates built from the same instance method compare equal, so these new handlers
        /// remove the ones added in OnLoad.
        /// </summary>
        protected override void OnUnload()
        {
            base.OnUnload();

            civ.PropertyChanged[CivilizationProperties.TotalDanger] -= new System.EventHandler<PropertyChangedEventArgs<CivilizationProperties>>(OnDangerChanged);
            civ.PropertyChanged[CivilizationProperties.DangerAcceptance] -= new System.EventHandler<PropertyChangedEventArgs<CivilizationProperties>>(OnDangerChanged);
            civ.PropertyChanged[CivilizationProperties.DangerPatrollingLevel] -= new System.EventHandler<PropertyChangedEventArgs<CivilizationProperties>>(OnDangerChanged);
        }

        /// <summary>
        /// Every number is truncated to int. The two threshold numbers use the invariant culture,
        /// while the headline goes through the localized format string.
        /// </summary>
        private void SetDangerText()
        {
            dangerText.Text = L.Get(LK.DangerIndicatorControl_DangerPlus, (int)civ.TotalDanger);

            patrollingState.Text = ((int)civ.DangerAcceptance).ToString(CultureInfo.InvariantCulture);
            evilState.Text = ((int)civ.DangerPatrollingLevel).ToString(CultureInfo.InvariantCulture);
        }

    }
}
