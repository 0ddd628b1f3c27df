/*
 * Shows one value chain stat as a whole number, with a tooltip that breaks the value down by
 * source. The tooltip is rebuilt on load and after every value change. It holds the passed-in text
 * and InitialTooltip, a base part, each influencing animal source's positive contribution to the
 * stat chosen by ImageName, an on-patch symbiosis part and a bold sum.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Reus.Model.Mines;
using Reus.Model.Animals;
using Reus.Localization;

namespace Reus.View.UI.PatchTooltip
{
    class PatchValueChainTooltipStat : ValueChainTooltipStat
    {
        private readonly ValueChain value;
        private string tooltipBase;
        private Patch patch;

        public PatchValueChainTooltipStat(string imageName, ValueChain value, string tooltip, Patch patch) : base(imageName, value, tooltip)
        {
            this.value = value;
            this.tooltipBase = tooltip;
            this.patch = patch;
        }

        protected override string BuildText()
        {
            StringBuilder builder = new StringBuilder();

            // The cast truncates toward zero, so 7.9 shows as 7 and -2.5 shows as -2.
            builder.Append((int)value.Value);

            return builder.ToString();
        }


        protected override void OnLoad()
        {
            base.OnLoad();

            ToolTip = BuildTooltip();
        }

        protected override void OnValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnValueChanged(sender, e);

            ToolTip = BuildTooltip();
        }

        private string BuildTooltip()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(tooltipBase);

            // rawValue and diplomacyValue are both read after the InfluenceMul step, and
            // culturalSymbiosisValue after the RuleMul step; the symbiosis line shows the
            // difference between the last two.
            float rawValue = value.GetValueAfter(ValueChainModifierPriority.InfluenceMul);
            float diplomacyValue = value.GetValueAfter(ValueChainModifierPriority.InfluenceMul);
            float culturalSymbiosisValue = value.GetValueAfter(ValueChainModifierPriority.RuleMul);

            // Sums the matching stat over all influencing animal sources. ImageName picks the
            // stat, and any other image name leaves the sum at 0.
            float cumulative = 0;
            foreach (AnimalSourceAsset asset in patch.InfluencingAnimalSources)
            {
                if (ImageName == "Icons.Abundance") { cumulative += asset.Abundance.Value; }
                else if (ImageName == "Icons.Valuables") { cumulative += asset.Valuables.Value; }
                else if (ImageName == "Icons.Mechanics") { cumulative += asset.Mechanics.Value; }
                else if (ImageName == "Icons.ApathyRR") { cumulative += asset.ApathyRR.Value; }
                else if (ImageName == "Icons.Danger") { cumulative += asset.Danger.Value; }
            }

            builder.Append(InitialTooltip);

            // The base line is the part the animal sources don't account for, and it is shown only
            // when it differs from zero by more than 0.0001. A raw value of 7 with sources giving
            // 2 and 3 prints Base: 2. The #.# format keeps at most one decimal and drops a leading
            // zero, so 0.5 prints as .5.
            if (Math.Abs(rawValue - cumulative) > 0.0001f)
                builder.Append(string.Format("\\nBase: {0:#.#}", rawValue - cumulative));

            // Only sources with a positive value for the chosen stat get a line, named by their
            // localized DisplayName when one is set and by Name otherwise. Each line starts with
            // the two characters backslash and n, not a newline character.
            foreach (AnimalSourceAsset asset in patch.InfluencingAnimalSources)
            {
                if (ImageName == "Icons.Abundance" && asset.Abundance.Value > 0)
                {
                    builder.Append(string.Format("\\n{0}:{1:#.#}", asset.Definition.DisplayName != null ? L.Get(asset.Definition.DisplayName, asset.Definition.Name) : asset.Definition.Name, asset.Abundance.Value));
                }
                else if (ImageName == "Icons.Valuables" && asset.Valuables.Value > 0)
                {
                    builder.Append(string.Format("\\n{0}:{1:#.#}", asset.Definition.DisplayName != null ? L.Get(asset.Definition.DisplayName, asset.Definition.Name) : asset.Definition.Name, asset.Valuables.Value));
                }
                else if (ImageName == "Icons.Mechanics" && asset.Mechanics.Value > 0)
                {
                    builder.Append(string.Format("\\n{0}:{1:#.#}", asset.Definition.DisplayName != null ? L.Get(asset.Definition.DisplayName, asset.Definition.Name) : asset.Definition.Name, asset.Mechanics.Value));
                }
                else if (ImageName == "Icons.ApathyRR" && asset.ApathyRR.Value > 0)
                {
                    builder.Append(string.Format("\\n{0}:{1:#.#}", asset.Definition.DisplayName != null ? L.Get(asset.Definition.DisplayName, asset.Definition.Name) : asset.Definition.Name, asset.ApathyRR.Value));
                }
                else if (ImageName == "Icons.Danger" && asset.Danger.Value > 0)
                {
                    builder.Append(string.Format("\\n{0}:{1:#.#}", asset.Definition.DisplayName != null ? L.Get(asset.Definition.DisplayName, asset.Definition.Name) : asset.Definition.Name, asset.Danger.Value));
                }
            }

            if (Math.Abs(culturalSymbiosisValue - diplomacyValue) > 0.0001f)
                builder.Append(string.Format("\\nOn-Patch Symbiosis: {0:#.#}", culturalSymbiosisValue - diplomacyValue));

            // The final bold line is the chain's full current value, not a sum of the lines above
            // it.
            builder.Append(string.Format("\\n[Bold:{0}: {1:#.#}]", L.Get(LK.UIValueSum), value.Value));

            return builder.ToString();
        }
    }
}
