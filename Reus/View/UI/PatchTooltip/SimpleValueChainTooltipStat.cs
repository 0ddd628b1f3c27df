/*
 * Shows a ValueChain's integer value as stat text, with a tooltip that breaks down how each
 * modifier stage changed it. The constructor sets the tooltip and visibility, but the text is only
 * set on load. On load the control also subscribes to the chain's PropertyChanged, and OnUnload
 * unsubscribes. Every change rebuilds the text, visibility and tooltip. Subclasses can alter the
 * text by overriding BuildText, or the reaction to changes by overriding OnValueChanged.
 */
using System;
using System.Text;

using Reus.Localization;
using Reus.Model;
using Reus.View.Common;

namespace Reus.View.UI.PatchTooltip
{
    internal class ValueChainTooltipStat : PatchTooltipStat
    {
        private readonly ValueChain value;
        /// <summary>
        /// Leading text of the tooltip; the stage breakdown is appended after it.
        /// </summary>
        private string tooltipBase;

        protected string InitialTooltip { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ValueChainTooltipStat(string imageName, ValueChain value, string tooltip)
        {
            this.value = value;
            ImageName = imageName;
            this.tooltipBase = tooltip;

            ToolTip = BuildTooltip();

            DetermineVisibility();
        }

        protected virtual string BuildText()
        {
            // The cast truncates toward zero, so 2.9 shows as 2 and -2.9 as -2.
            return ((int)value.Value).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private void DetermineVisibility()
        {
            // The control stays hidden while the chain cast to int is zero.
            IsVisible = (int)value != 0;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            Text = BuildText();

            value.PropertyChanged += OnValueChanged;
            ToolTip = BuildTooltip();
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            value.PropertyChanged -= OnValueChanged;
        }

        protected virtual void OnValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Text = BuildText();
            DetermineVisibility();
            ToolTip = BuildTooltip();
        }

        /// <summary>
        /// Reads the chain's value after each priority stage and reports each stage as its
        /// difference from the stage before, skipping any difference of 0.0001 or less. For
        /// example, base 4, 4 after Explorer and 6 after Creation produce only "Base: 4" and
        /// "Creation: 2".
        /// </summary>
        private string BuildTooltip()
        {
            StringBuilder s = new StringBuilder();
            s.Append(tooltipBase);

            float b = value.GetValueAfter(ValueChainModifierPriority.Initial);
            float ex = value.GetValueAfter(ValueChainModifierPriority.Explorer);
            float c = value.GetValueAfter(ValueChainModifierPriority.Creation);
            float a = value.GetValueAfter(ValueChainModifierPriority.Aspect);
            float n = value.GetValueAfter(ValueChainModifierPriority.RuleMul);
            float p = value.GetValueAfter(ValueChainModifierPriority.InfluenceMul);

            s.Append(InitialTooltip + "\\n");

            s.Append(String.Format("Base: {0:#.#}", b));

            if(Math.Abs(ex - b) > .0001f)
            {
                s.Append(String.Format("\\nExplorer: {0:#.#}", ex - b));
            }
            if (Math.Abs(c - ex) > .0001f)
            {
                s.Append(String.Format("\\nCreation: {0:#.#}", c - ex));
            }
            if (Math.Abs(a - c) > .0001f)
            {
                s.Append(String.Format("\\nAspects: {0:#.#}", a - c));
            }
            // InfluenceMul is compared with Aspect, and RuleMul with InfluenceMul, so influences
            // are listed before Symbiosis.
            if (Math.Abs(p - a) > .0001f)
            {
                s.Append(String.Format("\\nAnimal Influences: {0:#.#}", p - a));
            }
            if (Math.Abs(n - p) > .0001f)
            {
                s.Append(String.Format("\\nSymbiosis: {0:#.#}", n - p));
            }

            s.Append(String.Format("\\n[Bold:Total: {0:#.#}]", value.Value));

            return s.ToString();
        }
    }
}
