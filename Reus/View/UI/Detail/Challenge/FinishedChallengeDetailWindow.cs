/*
 * Builds the detail window for a challenge that has ended. A drop-down box holds the completion
 * text, five stat icons, any specialization synergies and the patch details. Alongside it are a
 * duration bar, a portrait, a completed-or-failed type icon and a label. Visual settings are
 * loaded from a content database keyed by the challenge's visual name. The window destroys itself
 * as soon as its patch reports a change to the Challenge property, so it lasts only while that
 * patch's challenge is unchanged.
 */
using System;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Requirements;
using Reus.View.Nature;
using Reus.View.UI.Detail.Asset;
using Reus.View.UI.PatchTooltip;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Detail.Challenge
{
    using Model;

    /// <summary>
    /// Everything is built in OnLoad, which must run before the fields hold any controls.
    /// </summary>
    internal class FinishedChallengeDetailWindow : UIControl, IRepresentation<CivChallenge>
    {
        private readonly CivChallenge challenge;
        private ChallengeRepresentationSettings challengeDescription;
        private ProgressBar progressBar;
        private ScaleImage portrait;
        private UIControl typeIcon;

        public FinishedChallengeDetailWindow(CivChallenge challenge)
        {
            this.challenge = challenge;
            Style = "DetailWindow";
        }

        public CivChallenge Model => challenge;

        protected override void OnLoad()
        {
            base.OnLoad();

            // The ContentManager must be registered in the environment services; the settings
            // database and the portrait icon both load through it.
            var cm = Environment.Services.GetService<ContentManager>();

            // Load the challenge representation settings
            var challengeDatabase = cm.Load<ChallengeRepresentationSettingsDatabase>("Settings/View/ChallengesI18n");
            // Looks up this challenge's settings with the Visual string of its description. The
            // same entry supplies the completion text and the portrait icon.
            challengeDescription = challengeDatabase[Model.Description.Visual];

            // Build the window
            var dropDown = new StackPanel
            {
                Style = "DetailWindow.DropDown",
            };

            var box = new StackPanel
            {
                Style = "DetailWindow.Box.Overlay",
            };

            // Parse converts the settings string into a localization key. A result of zero is
            // treated as "no text", so the header shows an empty string instead of calling L.Get.
            LK lkComplete = LHelper.Parse(challengeDescription.CompletedText);

            var headerControl = new RichTextBlock(lkComplete == 0 ? "" : L.Get(lkComplete))
            {
                Margin = new Vector4(4),
                Font = "Game",
                WrapText = true,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            box.VisualChildren.Add(headerControl);

            // Add reporting text
            var flowControl = new FlowLayoutControl
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Padding = new Vector4(4, 0, 4, 0)
            };
            box.VisualChildren.Add(flowControl);
            flowControl.Children.Add(new ValueChainTooltipStat("Icons.Abundance", challenge.Abundance, L.Get(LK.DetailWindowAbundanceToolTip)));
            flowControl.Children.Add(new ValueChainTooltipStat("Icons.Mechanics", challenge.Mechanics, L.Get(LK.DetailWindowMechanicsToolTip)));
            flowControl.Children.Add(new ValueChainTooltipStat("Icons.Valuables", challenge.Valuables, L.Get(LK.DetailWindowValuablesToolTip)));
            flowControl.Children.Add(new ValueChainTooltipStat("Icons.AbundanceRR", challenge.ApathyRR, L.Get(LK.DetailWindowApathyRRToolTip)));
            flowControl.Children.Add(new ValueChainTooltipStat("Icons.Danger", challenge.Danger, L.Get(LK.DetailWindowDangerToolTip)));
            flowControl.InvalidateMeasure();

            // The Specialization header appears only when at least one rule handle exists. Each
            // handle supplies both its own Set and itself, so no handle is ever null here.
            if (Model.RuleHandles.Length > 0)
            {
                var headerx2 = new ContentControl
                {
                    Style = "DetailWindow.BoxHeader.Specialization",
                    Content = new TextBlock("Specialization"),
                    Margin = new Vector4(0, 6, 4, 0)
                };
                box.VisualChildren.Add(headerx2);

                foreach (var set in Model.RuleHandles)
                {
                    var synergy = new SynergyControl(set.Set, set);
                    box.VisualChildren.Add(synergy);
                }

            }

            dropDown.VisualChildren.Add(box);

            // Add patch info description
            dropDown.VisualChildren.Add(new PatchDetailControl(Model.Patch));

            Children.Add(dropDown);

            // Create "HP" bar based on model.Duration
            progressBar = new ProgressBar
            {
                Style = "DetailWindow.HP",
                Maximum = Model.Duration,
                Value = Model.Duration
            };
            Children.Add(progressBar);

            // Create portrait
            var icon = challengeDescription.Icon.CreateIcon(cm);
            portrait = new ScaleImage
            {
                Style = "DetailWindow.Portrait",
                Texture = icon.Texture,
                SourceRectangle = icon.SourceRectangle,
                Padding = new Vector4(11),
            };
            Children.Add(portrait);

            // Create Type icon
            typeIcon = new UIControl
            {
                Style = Model.State == CivChallengeState.Completed
                    ? "DetailWindow.TypeIcon.CompletedChallenge"
                    : "DetailWindow.TypeIcon.FailedChallenge",
                ToolTip = L.Get(Model.State == CivChallengeState.Completed ? LK.StatusChallenge : LK.StatusFailedChallenge)
            };
            Children.Add(typeIcon);

            // Create label
            var label = new ContentControl
            {
                Content = new RichTextBlock(L.Get(Model.Description.Display, Model.Description.DisplayName)),
                Style = "DetailWindow.LabelHolder",
            };
            Children.Add(label);

            // Attach dying event
            Model.Patch.PropertyChanged[PatchProperties.Challenge] += OnChallengeChanged;
        }

        /// <summary>
        /// Ignores the sender and the event arguments. Any change to the patch's Challenge property
        /// removes the window.
        /// </summary>
        private void OnChallengeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            Destroy();
        }

    }
}
