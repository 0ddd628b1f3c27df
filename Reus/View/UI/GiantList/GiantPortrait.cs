/*
 * Shows one giant as a portrait control with a hotkey label, and raises Selected when the portrait
 * is clicked with the left button. OnLoad loads the portrait texture chosen by the giant's type
 * and creates the image and the label. The hotkey can be set before loading: the setter only
 * updates the label once it exists, and OnLoad passes the stored value to the label. Hit testing
 * uses a circle, not the control's rectangle. Arrangement stretches every child except the label
 * across the control and places the label on the diagonal.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.Model.Giants;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.Input;
using Microsoft.Xna.Framework;

namespace Reus.View.UI.GiantList {
	internal class GiantPortrait : UIControl {
		private readonly Giant giant;
		private string hotKey;
		private Image portraitImage;
		private TextBlock hotKeyText;

		public Giant Model {
			get {
				return this.giant;
			}
		}

		public string HotKey {
			get {
				return this.hotKey;
			}
			// Before OnLoad hotKeyText is still null, so only the field is stored.
			set {
				this.hotKey = value;
				if (hotKeyText != null) {
					this.hotKeyText.Text = value;
				}
			}
		}

		public event EventHandler<GiantSelectedEventArgs> Selected;

		public GiantPortrait(Giant giant) {
			this.giant = giant;
			this.Style = "GiantList.Portrait";
			this.VerticalAlignment = VerticalAlignment.Stretch;
			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.MinHeight = 64f;
		}

		protected override void OnLoad() {
			base.OnLoad();
			ContentManager contentManager = Environment.Services.GetService<ContentManager>();
			this.portraitImage = new Image {
				Style = "GiantList.Portrait.Image",
				Texture = contentManager.Load<Texture2D>(GetGiantPortraitName()),
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch
			};
			this.Children.Add(this.portraitImage);

			this.hotKeyText = new TextBlock(this.HotKey) {
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Bottom,
				Font = "Game",
				WrapText = true,
				Style = "GiantList.Portrait.HotKey"
			};
			this.Children.Add(hotKeyText);
		}

		/// <summary>
		/// The hit area is a circle centred on the control, with radius half the width, and the
		/// height is ignored. Squared distances avoid a square root. For example, with width 64 the
		/// radius is 32: a point 30 from the centre hits (900 &lt;= 1024), and a point 40 away
		/// misses.
		/// </summary>
		public override bool HitTest(UIControl control, Vector2 position) {
			float distance = Vector2.DistanceSquared(new Vector2(this.ActualX + this.ActualWidth * 0.5f, this.ActualY + this.ActualHeight * 0.5f), position);
			float radius = this.ActualWidth * 0.5f;
			return distance <= radius * radius;
		}

		/// <summary>
		/// Returns true for every button, so the press is consumed even when no selection is
		/// raised.
		/// </summary>
		protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick) {
			if (button == MouseButtons.Left && this.ActualIsEnabled && ActualIsVisible) {
				this.OnSelected(new GiantSelectedEventArgs(this.giant, isDoubleClick));
			}

			return true;
		}

		public void OnSelected(GiantSelectedEventArgs e) {
			EventHandler<GiantSelectedEventArgs> handler = this.Selected;
			if (handler != null) {
				handler(this, e);
			}
		}

		protected override void OnArrange(Vector2 position, Vector2 size) {
			foreach (UIControl child in Children) {
				if (child != hotKeyText) {
					Arrange(child, position, size);
				}
			}
			// The label's top-left corner goes along the normalized size direction from the
			// centre, by half the width minus 4. For a 64x64 control the direction is (0.707,
			// 0.707) and the distance is 28, so the label starts about (19.8, 19.8) from the
			// centre, at its desired size.
			Vector2 hexCenter = position + size * 0.5f;
			Vector2 hotKeyPosition = hexCenter + Vector2.Normalize(size) * (size.X * 0.5f - 4);
			Arrange(hotKeyText, hotKeyPosition, new Vector2(hotKeyText.DesiredWidth, hotKeyText.DesiredHeight));
		}

		private string GetGiantPortraitName() {
			switch (giant.Type) {
				case GiantType.Forest:
					return "Textures/Icons/forest_giant_portrait";
				case GiantType.Rock:
					return "Textures/Icons/rock_giant_portrait";
				case GiantType.Swamp:
					return "Textures/Icons/swamp_giant_portrait";
				case GiantType.Ocean:
				// Ocean and any other giant type share the ocean portrait.
				default:
					return "Textures/Icons/ocean_giant_portrait";
			}
		}
	}

	/// <summary>
	/// Event args that describe that a giant has been selected from the giant list.
	/// </summary>
	public class GiantSelectedEventArgs : EventArgs {
		/// <summary>
		/// Constructs a new instance of GiantSelectedEventArgs.
		/// </summary>
		/// <param name="giant">Giant that was selected.</param>
		/// <param name="doubleClicked">Whether the selection event was caused by a double click.</param>
		public GiantSelectedEventArgs(Giant giant, bool doubleClicked) {
			this.DoubleClicked = doubleClicked;
			this.Giant = giant;
		}

		public Giant Giant {
			get;
			private set;
		}

		public bool DoubleClicked {
			get;
			private set;
		}
	}
}
