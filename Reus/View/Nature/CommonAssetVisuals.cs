/*
 * Darkens a nature asset's sprites as it loses health. It keeps each sprite's starting tint and,
 * on every HealthChanged, sets the tint between that tint and half its brightness. The constructor
 * subscribes and applies the current health at once, and Unload must be called to drop the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.Model;

namespace Reus.View.Nature
{
	/// <summary>
	/// What every nature asset's visuals show alike: a hurt asset withers, its sprites darkening
	/// towards half brightness as its health drops, and recovers as it heals.
	/// </summary>
	public class CommonAssetVisuals
	{
		private readonly NatureAsset asset;
		private readonly List<GameObject> visuals;
		private readonly Dictionary<GameObject, Color> baseTints;

		public CommonAssetVisuals(GameEnvironment environment, NatureAsset asset, List<GameObject> visuals, Patch patch)
		{
			this.asset = asset;
			this.visuals = visuals.Where(v => v.Components.HasComponent<SpriteComponent>()).ToList();
			this.baseTints = this.visuals.ToDictionary(v => v, v => v.GetValue(SpriteComponent.TintColorPropertyMeta));
			asset.HealthChanged += this.OnHealthChanged;
			this.OnHealthChanged(asset, EventArgs.Empty);
		}

		public void Unload()
		{
			this.asset.HealthChanged -= this.OnHealthChanged;
		}

		private void OnHealthChanged(object sender, EventArgs e)
		{
			float maxHealth = this.asset.MaxHealth.Value;
			// A MaxHealth of zero or below counts as full vitality. For example, health 30 of 120
			// gives 0.25, so the tint moves 75% of the way to half brightness and each colour
			// channel ends at 62.5% of its base, while alpha stays unchanged.
			float vitality = maxHealth > 0 ? MathHelper.Clamp(this.asset.Health / maxHealth, 0, 1) : 1;
			foreach (var visual in this.visuals)
			{
				var tint = this.baseTints[visual];
				var withered = Color.Lerp(tint, new Color(tint.ToVector3() * 0.5f) { A = tint.A }, 1 - vitality);
				visual.SetValue(SpriteComponent.TintColorPropertyMeta, withered);
			}
		}
	}
}
