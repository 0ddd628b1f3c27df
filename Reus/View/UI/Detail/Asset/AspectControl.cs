/*
 * Builds the aspects panel of a nature asset's detail view: a title, a grid of aspect icons two
 * per row, and a hint line giving the asset's maximum aspect count. OnLoad loads the description
 * table and icon atlas, then adds every aspect already in the collection and pads the grid with
 * empty placeholder slots up to the definition's MaximumAspects. After that it listens for Added.
 * An added aspect that is already active is placed at once; an inactive one is parked in a list
 * until its Activated event fires. OnUnload removes every subscription that is still held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Aspects;
using Reus.Model.Flora;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Detail.Asset {
	internal class AspectControl : UIControl, IRepresentation<AssetAspectCollection> {
		/// <summary>
		/// Taken from the asset in the constructor, so it is bound for the control's whole life; it
		/// is also the source of each aspect's grid position.
		/// </summary>
		private readonly AssetAspectCollection aspects;
		private FlowLayoutControl aspectLayout;
		private AspectDescriptionCollection aspectDescriptions;
		private TextureAtlas icons;
		private NatureAsset asset;

		public AssetAspectCollection Model {
			get { return aspects; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AspectControl"/> class.
		/// </summary>
		/// <param name="asset">The <see cref="NatureAsset"/> whose aspects are shown.</param>
		public AspectControl(NatureAsset asset) {
			this.Style = "DetailWindow.Aspects";
			this.Margin = new Vector4(0, -3, 0, 0);
			this.asset = asset;
			this.aspects = asset.Aspects;
		}

		protected override void OnLoad() {
			base.OnLoad();

			var content = this.Environment.Services.GetService<ContentManager>();
			this.aspectDescriptions = content.Load<AspectDescriptionCollection>("Settings/View/AspectsI18n");

			this.icons = content.Load<TextureAtlas>("Textures/Icons/Aspect_Patch Icons/Icons");

			var aspectLabel = new TextBlock(L.Get(LK.Aspects)) {
				Margin = new Vector4(3, 3, 3, 0),
				HorizontalAlignment = HorizontalAlignment.Center,
				Font = "Game",
				ToolTip = L.Get(LK.AspectsTooltip)
			};
			this.Children.Add(aspectLabel);

			this.aspectLayout = new FlowLayoutControl {
				Margin = new Vector4(4, 22, 0, 20),
				MaxPerRow = 2,
				Padding = new Vector4(1, 0, 0, 0)
			};
			// Existing aspects are placed without checking IsActive. With MaximumAspects 4 and two
			// aspects, the grid ends up with two aspect cells followed by two empty placeholders.
			this.aspects.Foreach(this.AddAspect);
			while (this.aspectLayout.Children.Count < this.asset.Definition.MaximumAspects) {
				this.aspectLayout.Children.Add(this.GetEmptyAspect());
			}
			this.Children.Add(this.aspectLayout);

			var aspectHint = new TextBlock(L.Get(LK.AspectsHint, this.asset.Definition.MaximumAspects)) {
				Font = "Game_xsmall",
				VerticalAlignment = QuaviBex.UI.VerticalAlignment.Bottom,
				HorizontalAlignment = QuaviBex.UI.HorizontalAlignment.Center,
				Margin = new Vector4(5, 0, 0, 3)
			};
			this.Children.Add(aspectHint);

			// Subscribed only after the grid is filled, so an aspect added later replaces a
			// placeholder instead of being counted by the padding loop.
			this.aspects.Added += this.OnAspectAdded;
		}

		protected override void OnUnload() {
			base.OnUnload();
			this.aspects.Added -= this.OnAspectAdded;
			// Aspects still waiting for activation keep a handler that points back at this
			// control, so each one is detached here.
			foreach (var aspect in this.toBeActivatedAspects) {
				aspect.Activated -= this.OnAspectActivated;
			}
			this.toBeActivatedAspects.Clear();
		}

		private void OnAspectAdded(object sender, AspectEventArgs e) {
			if (e.Aspect.IsActive) {
				this.AddAspect(e.Aspect);
			} else {
				// Inactive aspects get no cell yet; they are placed by OnAspectActivated once they
				// become active.
				e.Aspect.Activated += this.OnAspectActivated;
				this.toBeActivatedAspects.Add(e.Aspect);
			}
		}

		/// <summary>
		/// Aspects that have a pending Activated handler. The list exists so OnUnload can find and
		/// detach each one.
		/// </summary>
		private readonly List<Aspect> toBeActivatedAspects = new List<Aspect>(); 
		private void OnAspectActivated(object sender, EventArgs e) {
			var aspect = (Aspect) sender;

			// The handler is removed before the cell is built, so one aspect is placed only once
			// even if it raises Activated again.
			aspect.Activated -= this.OnAspectActivated;
			toBeActivatedAspects.Remove(aspect);

			this.AddAspect(aspect);
		}

		private void AddAspect(Aspect aspect) {
			AspectDescription description = null;
			TextureAtlasSprite icon;
			// If the name has no description, description stays null and the second lookup is
			// skipped. The fallback icon is used and the tooltip becomes "?". If a description
			// exists but its icon is missing from the atlas, the fallback icon is shown with the
			// real tooltip.
			if (!this.aspectDescriptions.TryGetValue(aspect.Logic.Name, out description) || !this.icons.Sprites.TryGet(description.Icon, out icon)) {
				icon = this.icons.Sprites["Empty_Asp"];
			}
			TextureAtlasSprite aspectBackground = null;
			// A rarity outside the four known cases maps to "None". If the atlas has no sprite of
			// that name, aspectBackground stays null and the cell shows only the icon.
			this.icons.Sprites.TryGet(this.GetRarityBorderIcon(aspect.Logic.Rarity), out aspectBackground);
			UIControl control = new UIControl {
				ToolTip = description == null ? "?" : L.Get(LHelper.Parse(description.Description))
			};

			var image = new Image {
				Texture = icon.Texture,
				SourceRectangle = icon.SourceRectangle,
				Tag = aspect,
				Margin = new Vector4(0, 0, 0, -5)
			};

			Image border = null;
			if (aspectBackground != null) {
				border = new Image {
					Texture = aspectBackground.Texture,
					SourceRectangle = aspectBackground.SourceRectangle,
					Margin = new Vector4(0, 0, 0, -5)
				};
			}
			// Cards
			if (border != null) {
				// The border goes in before the icon, so the icon follows it in child order.
				control.Children.Add(border);
			}
			control.Children.Add(image);

			// The cell's grid position comes from the aspect's index in the model collection, not
			// from insertion order.
			int index = this.aspects.IndexOf(aspect);
			if (index < 0) {
				throw new IndexOutOfRangeException("The aspect being added is not contained in the aspect list.");
			}
			// An index past the end is appended, so it lands at that index only when every earlier
			// cell exists. Otherwise the cell replaces the placeholder or aspect cell at that
			// index.
			if (index >= this.aspectLayout.Children.Count) {
				this.aspectLayout.Children.Add(control);
			} else {
				this.aspectLayout.Children[index] = control;
			}
		}

		private string GetRarityBorderIcon(AspectRarity rarity) {
			switch (rarity) {
				case AspectRarity.Common:
					return "Fragment_Border";
				case AspectRarity.Uncommon:
					return "Essence_Border";
				case AspectRarity.Rare:
					return "Element_Border";
				case AspectRarity.SuperRare:
					return "Epitome_Border";
			}
			return "None";
		}

		/// <summary>
		/// Builds a fixed 35 by 35 placeholder with the empty icon. The tooltip sits on the inner
		/// image.
		/// </summary>
		private UIControl GetEmptyAspect() {
			var sprite = this.icons.Sprites["Empty_Asp"];
			var control = new ContentControl {
				ContentStyle = "Image",
				Width = 35,
				Height = 35
			};
			Image image = new Image {
				HorizontalAlignment = QuaviBex.UI.HorizontalAlignment.Left,
				VerticalAlignment = QuaviBex.UI.VerticalAlignment.Top,
				Texture = sprite.Texture,
				SourceRectangle = sprite.SourceRectangle,
				ToolTip = L.Get(LK.EmptyAspect)
			};
			control.Content = image;
			return control;
		}
	}
}
