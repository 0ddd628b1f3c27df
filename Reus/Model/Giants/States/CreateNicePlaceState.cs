/*
 * After moving to the target patch, lowers the terrain around the giant's patch toward an
 * ocean-floor curve. It then spawns a Blueberry flora asset ten patches ahead, and settlers found
 * a civilization a civilization radius plus the minimum reach beyond that.
 */
using Microsoft.Xna.Framework;

using Reus.Model.Civilizations;
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

namespace Reus.Model.Giants.States
{
	[Guid("88436A3F-03FA-48B7-A446-0477B0172B2A")]
	internal class CreateNicePlaceState : CoroutineState, IAbilityState
	{
		private readonly Patch patch;

		private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings;

		public CreateNicePlaceState(Patch patch, IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings)
		{
			this.patch = patch;
			this.settings = settings;
		}

		public override string Name
		{
			get { return "CreateNicePlace"; }
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			yield return new MoveState(patch);
			var planet = giant.Planet;
			int rad = 6;
			// Two passes, with rad 6 and then 7, each covering the offsets from -rad to +rad
			// around the giant's patch.
			while (rad < 8)
			{
				for (int i = -rad; i <= rad; i++)
				{
					var p = planet.Surface[giant.Patch.Index + i];
					var low = EvaluateOceanFloorCurve(p.Index);
					// For example, at rad 7 an offset of 5 gives (7 - 5) / 3 ≈ 0.67, which cubed
					// is about 0.30 of the curve depth, while offsets up to 4 reach 1. Math.Min
					// never raises a patch.
					var lerp = MathHelper.Clamp((rad - Math.Abs(i)) / (float)3, 0, 1);
					p.Elevation = Math.Min(p.Elevation, (float)(Math.Pow(lerp, 3) * low));
					p.Trigger("ChannelOcean_HeightDecrease");
				}
				rad++;
			}
            var flora = giant.Planet.Flora.Assets.Definitions.FirstOrDefault(a => a.VisualName == "Blueberry");
            var p2 = planet.Surface[giant.Patch.Index + 10];
            giant.Planet.Flora.SpawnFloraAsset(flora, p2, new ScalableAssetStatWrapper(0, 0, 0, 0, 0));
            p2 = planet.Surface[p2.Index + Civilization.Radius + Civilization.MinimumReach];
            giant.Planet.Civilizations.Settlers.SpawnCivilization(p2);
            yield return null;
        }

		public float EvaluateOceanFloorCurve(int i)
		{
			// The product of the three sines has a magnitude of at most 1, so the result stays
			// between -18 and -12.
			return -15f + (float)(Math.Sin(i) * 2 * Math.Sin(i / 3f) * 0.5 * Math.Sin(i / 15f)) * 3f;
		}

		#region IAbilityState Members

		public IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
		{
			get { return settings; }
		}

		#endregion
	}
}
