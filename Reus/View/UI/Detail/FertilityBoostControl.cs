/*
 * Shows a patch's fertility boost indicator. It is visible only while the patch has a boost, and
 * its tooltip gives the boost level and the time remaining. The tooltip is rebuilt on every update
 * while visible, so the countdown stays current. It is also rebuilt when the patch reports a boost
 * change, through a handler attached in OnLoad and detached in OnUnload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model;
using Reus.Localization;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using System;
using System.Collections.Generic;

namespace Reus.View.UI.Detail
{
	internal class FertilityBoostControl : UIControl
	{
		
		private readonly Patch patch;
		
		private Dictionary<string, string> tooltips;

		
		public FertilityBoostControl(Patch patch)
		{
			this.patch = patch;

			Style = "Detail.Fertility";
			Margin = new Vector4(-45f, 38f, 0f, 0f);
			IsVisible = (patch.Boost != null);
		}

		
		protected override void OnLoad()
		{
			base.OnLoad();

			var contentManager = Environment.Services.GetService<ContentManager>();

			if (IsVisible)
			{
				SetTooltip();
			}


			patch.PropertyChanged[PatchProperties.Boost] += OnBoostChanged;
		}

		protected override void OnUnload()
		{
			patch.PropertyChanged[PatchProperties.Boost] -= OnBoostChanged;
		}

		void OnBoostChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			IsVisible = (patch.Boost != null);

			if (IsVisible)
			{
				SetTooltip();
			}
		}

		private void SetTooltip()
		{
			// Remaining time is the boost duration in seconds minus the game time elapsed since it
			// started. For example, a 90 s boost started 20 s ago leaves 70 s, which gives Minutes
			// 1 and Seconds 10, shown as "1:10". Seconds are not zero-padded, so 65 s shows "1:5".
			var diff = patch.Planet.GameTime - patch.Boost.StartTime;
			var timeRemaining = TimeSpan.FromSeconds(patch.Boost.Duration) - diff;
			string durationText;
			if (timeRemaining.Minutes == 0)
			{
				if (timeRemaining.Seconds == 1)
					durationText = "1 second";
				else
					durationText = string.Format("{0} seconds", timeRemaining.Seconds);
			}
			else
				durationText = string.Format("{0}:{1}", timeRemaining.Minutes, timeRemaining.Seconds);

			// The localization key is built from the boost level, e.g. "UI_FERTILITY_" followed by
			// that level.
			ToolTip = L.Get(LHelper.Parse("UI_FERTILITY_" + patch.Boost.Level)) + @"\n\n" + L.Get(LK.UI_FERTILITY_TIME_REMAINING, durationText);
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			if (IsVisible)
			{
				SetTooltip();
			}
		}
	}
}
