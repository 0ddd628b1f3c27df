/*
 * Displays one civilization resource as a floored "value/max" label, with a visual state and
 * tooltip that reflect how hard the civilization is pushed to grow. The caller passes getter
 * delegates for the numbers together with the property keys whose change events signal updates.
 * OnLoad subscribes to those four keys and OnUnload removes them. Value and max changes only
 * refresh the label, while growth and reduction-rank changes recompute the growth state and
 * rebuild the tooltip.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Localization;
using Reus.Model.Civilizations;
using QuaviBex.UI.Controls;
using UIHorizontalAlignment = QuaviBex.UI.HorizontalAlignment;
using UIVerticalAlignment = QuaviBex.UI.VerticalAlignment;


namespace Reus.View.UI.Detail.Civilizations
{

    internal class ResourceControl : UIControl
    {

        #region State

        /// <summary>
        /// Ordered from least to most growth pressure. The names serve as VisualState strings and,
        /// upper-cased, as part of the tooltip's localization key.
        /// </summary>
        private enum State {
            Nothing, Growing, GrowingFast, GrowingIrresponsible
        }

        #endregion


        #region Fields

        private readonly Model.Civilizations.Civilization civ;
        private readonly LK tooltip;
        /// <summary>
        /// Each getter reads a live value every time it is called. It pairs with the property key
        /// below whose change event triggers the refresh that reads it.
        /// </summary>
        private readonly Func<float> getValue;
        private readonly Func<float> getMaxValue;
        private readonly Func<float> getValueGrowth;
        private readonly Func<float> getReductionRanks;
        private readonly CivilizationProperties valueProperty;
        private readonly CivilizationProperties maxValueProperty;
        private readonly CivilizationProperties valueGrowthProperty;
        private readonly CivilizationProperties reductionRanksProperty;

        private TextBlock textBlock;

        /// <summary>
        /// Written only by CalculateGrowthState; it holds the enum default, Nothing, until OnLoad
        /// first computes it.
        /// </summary>
        private State state;

        private Dictionary<string, string> tooltips;

        #endregion


        #region Visual state

        public override string VisualState
        {
            get { return this.state.ToString(); }
        }

        #endregion


        #region Constructors

        public ResourceControl(Model.Civilizations.Civilization civ, float x, float y, LK tooltip, Func<float> getValue, Func<float> getMaxValue, Func<float> getValueGrowth, Func<float> getReductionRanks, CivilizationProperties valueProperty, CivilizationProperties maxValueProperty, CivilizationProperties valueGrowthProperty, CivilizationProperties reductionRanksProperty)
        {
            this.civ = civ;
            this.tooltip = tooltip;
            this.getValue = getValue;
            this.getMaxValue = getMaxValue;
            this.getValueGrowth = getValueGrowth;
            this.getReductionRanks = getReductionRanks;
            this.valueProperty = valueProperty;
            this.maxValueProperty = maxValueProperty;
            this.valueGrowthProperty = valueGrowthProperty;
            this.reductionRanksProperty = reductionRanksProperty;

            X = x;
            Y = y;

            Style = "DetailWindow.Civ.Resource";
        }

        #endregion


        #region Initializing

        protected override void OnLoad()
        {
            base.OnLoad();

            var content = Environment.Services.GetService<ContentManager>();

            // Value and max share one handler, and growth and reduction ranks share the other. The
            // four removals in OnUnload must mirror these subscriptions.
            this.civ.PropertyChanged[this.valueProperty] += OnValueChanged;
            this.civ.PropertyChanged[this.maxValueProperty] += OnValueChanged;
            this.civ.PropertyChanged[this.valueGrowthProperty] += OnGrowthChanged;
            this.civ.PropertyChanged[this.reductionRanksProperty] += OnGrowthChanged;

            Children.Add(new ContentControl {
                Width = 126,
                Height = 16,
                ContentStyle = "TextBlock",
                Content = textBlock = new TextBlock(BuildValueString()) {
                    Font = "Game",
                    HorizontalAlignment = UIHorizontalAlignment.Center,
                    VerticalAlignment = UIVerticalAlignment.Center,
                }
            });

            // Runs after the label exists and before BuildTooltip, because BuildTooltip reads the
            // state.
            CalculateGrowthState();

            ToolTip = BuildTooltip();
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            this.civ.PropertyChanged[this.valueProperty] -= OnValueChanged;
            this.civ.PropertyChanged[this.maxValueProperty] -= OnValueChanged;
            this.civ.PropertyChanged[this.valueGrowthProperty] -= OnGrowthChanged;
            this.civ.PropertyChanged[this.reductionRanksProperty] -= OnGrowthChanged;
        }

        #endregion


        #region EventHandlers

        private void OnGrowthChanged(object sender, Model.PropertyChangedEventArgs<CivilizationProperties> e)
        {
            CalculateGrowthState();

            ToolTip = BuildTooltip();
        }

        private void CalculateGrowthState()
        {
            var model = Model.ModelSettings.Instance;
            var growth = model.CivParams.Growth;

            // The gap between the sustainable level (max scaled by PopulationSustainance) and the
            // current value, scaled into a growth amount. For example, max 100, sustainance 0.8,
            // value 50 and rate 0.1 give (80 - 50) * 0.1 = 3.
            var ideal = (this.getMaxValue() * growth.PopulationSustainance - this.getValue()) * growth.AbundanceToPopGrowth;
            var reductionRanks = this.getReductionRanks();
            // Each reduction rank raises the threshold by ReductionRankPower. For example,
            // GreedThreshold 4 with zero ranks gives 4.
            var castThreshold = growth.GreedThreshold + reductionRanks * growth.ReductionRankPower;

            // Bands are: above the threshold, above half of it, above the fixed 0.2, and otherwise
            // Nothing. With ideal 3 and threshold 4, 3 is not above 4 but is above 2, so the state
            // is GrowingFast. A value past the sustainable level makes ideal negative and yields
            // Nothing.
            if (ideal > castThreshold) {
                this.state = State.GrowingIrresponsible;
            } else if (ideal > castThreshold / 2f) {
                this.state = State.GrowingFast;
            } else if (ideal > 0.2f) {
                this.state = State.Growing;
            } else {
                this.state = State.Nothing;
            }
        }

        private void OnValueChanged(object sender, Model.PropertyChangedEventArgs<CivilizationProperties> e)
        {
            this.textBlock.Text = BuildValueString();
        }

        #endregion


        #region Text generation

        private string BuildValueString()
        {
            // Both parts are floored, so 12.7 of 30.2 shows as "12/30".
            return String.Format("{0}/{1}", Math.Floor(getValue()), Math.Floor(getMaxValue()));
        }

        private string BuildTooltip()
        {
            // For example, GrowingFast builds the key UI_CIV_GROWTH_GROWINGFAST. Its localized
            // text is then passed as the argument when formatting the caller's tooltip key.
            var growthState = L.Get(LHelper.Parse("UI_CIV_GROWTH_" + this.state.ToString().ToUpper()));

            return L.Get(this.tooltip, growthState);
        }

        #endregion
    }

}
