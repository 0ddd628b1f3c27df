/*
 * Shows a patch's fertility boost as a tooltip stat row, visible only while the patch has a boost
 * whose level is above zero. Visibility is set in the constructor and recomputed whenever the
 * patch raises its fertility property change. While the row is visible, each update rebuilds the
 * tooltip from the boost level and the time left. The handler is attached on load and detached on
 * unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Localization;
using Reus.Model;
using Reus.View.UI.PatchTooltip;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Detail
{
    class FertilityStatControl : PatchTooltipStat
    {
        private readonly Patch patch;
        private Dictionary<string, string> tooltips;

        public FertilityStatControl(string imageName, Patch model)
        {
            patch = model;
            ImageName = imageName;
            // A missing boost and a level of zero both hide the row.
            IsVisible = model.Boost != null && model.Boost.Level > 0;
        }

        protected override void OnLoad()
		{
			base.OnLoad();

            // Paired with the removal in OnUnload so the patch does not keep calling this control
            // after it is unloaded.
            patch.PropertyChanged[PatchProperties.Fertility] += OnFertilityChanged;

			var content = Environment.Services.GetService<ContentManager>();

            // SetTooltip dereferences patch.Boost, so it is only called while the visibility rule
            // guarantees a boost exists.
            if (IsVisible)
                SetTooltip();
		}

        protected override void OnUnload()
        {
            base.OnUnload();
            patch.PropertyChanged[PatchProperties.Fertility] -= OnFertilityChanged;
        }

        private void OnFertilityChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            // Only visibility is refreshed here; the tooltip text follows on the next update while
            // visible.
            IsVisible = patch.Boost != null && patch.Boost.Level > 0;
        }

        private void SetTooltip()
        {
            // Remaining time is the boost duration minus the time elapsed since it started, e.g.
            // Duration 90 and elapsed 30 seconds give 60 seconds, shown as "1:00", while 45
            // seconds left gives "45 seconds".
            var time = (patch.Planet.GameTime - patch.Boost.StartTime);
            var untilOver = TimeSpan.FromSeconds(patch.Boost.Duration) - time;
            string remainder;
            if(untilOver.Minutes == 0)
            {
                if (untilOver.Seconds == 1)
                    remainder = "1 second";
                else
                    remainder = string.Format("{0} seconds", untilOver.Seconds);
            }
            else
            {
                // Seconds are zero-padded to two digits, so 2 minutes 5 seconds reads "2:05".
                remainder = string.Format("{0}:{1:00}", untilOver.Minutes, untilOver.Seconds);
            }
            // The level picks the localized description key, e.g. level 2 looks up UI_FERTILITY_2,
            // followed by the localized time-left line.
            ToolTip = String.Join(@"\n\n", L.Get(LHelper.Parse("UI_FERTILITY_" + patch.Boost.Level)),L.Get(LK.TimeLeftFertility, remainder));
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Same guard as in OnLoad, so the per-frame rebuild never runs without a boost.
            if (this.IsVisible)
                SetTooltip();
            base.OnUpdate(gameTime);
        }
    }

    class IconHeader
    {
        public IconHeader()
        {

		}
	}
}
