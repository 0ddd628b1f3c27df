/*
 * Shows a rule set's localized description and, when a rule handle is supplied, a reward line
 * listing the bonuses that handle provides. OnLoad builds a right-aligned vertical stack, fills
 * the reward text from the handle's bonus set, and subscribes to the handle's bonus and activity
 * events. OnUnload removes the same subscriptions under the same null check. While loaded, the
 * reward box is shown only when the handle is active, and its text is rebuilt on every bonus
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Localization;
using Reus.Model.AssetRules;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using UIHorizontalAlignment = QuaviBex.UI.HorizontalAlignment;


namespace Reus.View.UI.Detail.Asset
{

    internal class SynergyControl : UIControl
    {

        #region Fields

        private readonly IRuleSet ruleSet;
        private readonly RuleHandleSet ruleHandle;

        private RichTextBlock synergyText;
        private RichTextBlock rewardText;
        private ContentControl rewardBox;

        /// <summary>
        /// Maps the string form of each bonus key to a format string whose {0} slot takes the
        /// rounded amount; it is loaded in OnLoad before the first call to BuildProvidedBonusText.
        /// </summary>
        private Dictionary<string, string> devToVisual;

        #endregion


        #region Visual state

        public override string VisualState
        {
            get
            {
                // A null handle makes the constructor set IsEnabled to false, so the short-circuit
                // reaches ruleHandle.IsActive only when a handle exists.
                return !IsEnabled ? "Disabled" : !this.ruleHandle.IsActive ? "Default" : "Active";
            }
        }

        #endregion


        #region Constructors

        public SynergyControl(IRuleSet ruleSet, RuleHandleSet ruleHandle)
        {
            this.ruleSet = ruleSet;
            this.ruleHandle = ruleHandle;

            Style = "DetailWindow.Synergy";
            IsEnabled = ruleHandle != null;
        }

        #endregion


        #region Initializing

        protected override void OnLoad()
        {
            base.OnLoad();

            ContentManager contentManager = Environment.Services.GetService<ContentManager>();
            devToVisual = contentManager.Load<Dictionary<string, string>>("Settings/View/DevNameToVisual");

            StackPanel stackPanel = new StackPanel() {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = UIHorizontalAlignment.Right
            };

            this.synergyText = new RichTextBlock(L.Get(LHelper.Parse(ruleSet.Description)));
            this.synergyText.Style = "DetailWindow.Synergy.Text";
            stackPanel.VisualChildren.Add(synergyText);

            // The reward box and rewardText are created only when there is a handle. The handlers
            // below use them without checks, which works because they are subscribed under the
            // same condition.
            if (this.ruleHandle != null) {
                this.rewardBox = new ContentControl();
                this.rewardBox.Style = "DetailWindow.Synergy.Reward";
                this.rewardBox.Content = this.rewardText = new RichTextBlock(BuildProvidedBonusText());
                this.rewardBox.IsVisible = this.ruleHandle.IsActive;
                stackPanel.VisualChildren.Add(this.rewardBox);
            }

            this.Children.Add(stackPanel);

            if (this.ruleHandle != null) {
                // Subscribing after the first build means the box starts from the current bonuses,
                // and each later change replaces the whole text.
                this.ruleHandle.ProvidedBonusSet.Changed += OnProvidedBonusChanged;
                this.ruleHandle.ActiveChanged += OnActiveChanged;
            }
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            if (this.ruleHandle != null) {
                this.ruleHandle.ProvidedBonusSet.Changed -= OnProvidedBonusChanged;
                this.ruleHandle.ActiveChanged -= OnActiveChanged;
            }
        }

        #endregion


        #region EventHandlers

        void OnActiveChanged(object sender, EventArgs e)
        {
            this.rewardBox.IsVisible = this.ruleHandle.IsActive;
        }

        void OnProvidedBonusChanged(object sender, EventArgs e)
        {
            this.rewardText.Text = BuildProvidedBonusText();
        }

        #endregion


        #region Helpers

        private string BuildProvidedBonusText()
        {
            StringBuilder text = new StringBuilder();
            // Despite its name, the flag turns true after the first entry, so ", " is written
            // before every entry except the first.
            bool first = false;
            foreach (var kvp in this.ruleHandle.ProvidedBonusSet) {
                if (first) {
                    text.Append(", ");
                }
                // Math.Round defaults to round-half-to-even, so a value of 2.5 formats as 2 and
                // 3.5 as 4. A key that is missing from devToVisual throws KeyNotFoundException.
                text.Append(String.Format(this.devToVisual[kvp.Key.ToString()], (int)Math.Round(kvp.Value)));
                first = true;
            }
            return text.ToString();
        }

        #endregion
    }

}
