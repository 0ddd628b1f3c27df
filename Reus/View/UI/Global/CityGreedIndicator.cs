/*
 * Shows a 16 by 16 icon chosen from nine greed sprites according to a civilization's
 * Irresponsibility value. OnLoad loads the sprite atlas before it subscribes and selects the first
 * icon, because SelectIcon reads from that atlas. Each Irrisponsibility change selects the icon
 * again until OnUnload removes the handler.
 */
using System;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global
{
	internal class CityGreedIndicator : ScaleImage
	{
		private readonly Civilization civ;
		private TextureAtlas greedAtlas;
		private int currentSpriteIndex = -1;

		public CityGreedIndicator(Civilization civ)
		{
			this.civ = civ;
			this.Width = 16;
			this.Height = 16;
		}

		protected override void OnLoad()
		{
			var cm = this.Environment.Services.GetService<ContentManager>();
			this.greedAtlas = cm.Load<TextureAtlas>("Textures/Icons/DataLayer/DataLayer");

			civ.PropertyChanged[CivilizationProperties.Irrisponsibility] += OnIrrisponsibilityChanged;

			SelectIcon();

			base.OnLoad();
		}

		protected override void OnUnload()
		{
			civ.PropertyChanged[CivilizationProperties.Irrisponsibility] -= OnIrrisponsibilityChanged;

			base.OnUnload();
		}

		private void OnIrrisponsibilityChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
		{
			SelectIcon();
		}

		private void SelectIcon()
		{
			var irrisponsibility = this.civ.Irresponsibility;

			// Scales the value by 0.08, rounds it, then clamps it to 0..8. A value of 50 gives
			// 4.0, so level 4, and 120 gives 9.6, which rounds to 10 and is clamped to 8.
			int level = (int) Math.Round(irrisponsibility * 0.08f);

			if (level < 0) level = 0; else if (level > 8) level = 8;

			if (currentSpriteIndex == level) return;

			// The level fills in the sprite name, for example icon_greed_4. The level of detail
			// that best fits the control's current width and height supplies both the texture and
			// the source rectangle.
			var sprite = greedAtlas.Sprites[string.Format("icon_greed_{0}", level)];
			var LODLevel = sprite.GetOptimalLODLevel(this.Width, this.Height);
			this.Texture = LODLevel.Texture;
			this.SourceRectangle = LODLevel.SourceRectangle;
		}
	}
}
