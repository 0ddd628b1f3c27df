/*
 * Builds the detail panel for one patch. The top part is a styled box holding a header, a column
 * of stat rows (fertility among them) and a line giving the patch type and owner. Under the box
 * sits a row of small icons, one for each animal source that influences the patch. Everything is
 * created in OnLoad. Handlers on the patch's owner and type changes and on its influencing-animals
 * collection keep the text and icons current. OnUnload detaches them. A dictionary links each
 * animal source to its icon so the icon can be found and destroyed when the source leaves the
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Settings.Model;
using Reus.View.Animals;
using Reus.View.UI.PatchTooltip;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Reus.View.Ambassadors;
using Reus.View.Common;
using Reus.View.Nature;
using Reus.View.Nature.Animals;
using Reus.Model.Flora;
using Space = QuaviBex;

namespace Reus.View.UI.Detail
{
	/// <summary>
	/// The detail control shown for a single patch.
	/// </summary>
	internal class PatchDetailControl : StackPanel, IRepresentation<Patch>
	{
		readonly Patch patch;
		/// <summary>
		/// Filled by AddAnimalInfluence and emptied by RemoveAnimalInfluence; Dictionary.Add throws
		/// if the same source is added twice.
		/// </summary>
		Dictionary<AnimalSourceAsset, Image> animalToImage = new Dictionary<AnimalSourceAsset, Image>();
		TextBlock txtTypeAndOwner;
		StackPanel influencingAnimalsPanel;
		TextureAtlas animalImageAtlas;

		public Patch Model { get { return patch; } }

		AnimalVisualDescriptionDatabase animalDescriptionDatabase;

		public PatchDetailControl(Patch patch)
		{
			this.patch = patch;
			HorizontalAlignment = HorizontalAlignment.Right;
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			var content = Environment.Services.GetService<ContentManager>();
			// Both assets must be loaded before the initial animal icons are added below, since
			// AddAnimalInfluence reads them.
			animalDescriptionDatabase = content.Load<AnimalVisualDescriptionDatabase>("Settings/View/Animals");
			animalImageAtlas = content.Load<TextureAtlas>("Textures/Icons/Portraits/Icons");

			var box = new StackPanel { Style = "DetailWindow.Box", Margin = new Vector4(0, 5, 0, 0) };
			var header = new ContentControl { Style = "DetailWindow.BoxHeader.Patch",
				Content = new TextBlock(L.Get(LK.PatchTooltip))
			};
			box.VisualChildren.Add(header);


			var iconList = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Vector4(4, 0, 4, 0) };
			box.VisualChildren.Add(iconList);

			iconList.VisualChildren.Add(new PatchValueChainTooltipStat("Icons.Abundance", Model.Abundance, L.Get(LK.Abundance), patch));
			iconList.VisualChildren.Add(new PatchValueChainTooltipStat("Icons.Mechanics", Model.Mechanics, L.Get(LK.Mechanics), patch));
			iconList.VisualChildren.Add(new PatchValueChainTooltipStat("Icons.Valuables", Model.Valuables, L.Get(LK.Valuables), patch));
			iconList.VisualChildren.Add(new PatchValueChainTooltipStat("Icons.AbundanceRR", Model.ApathyRR, L.Get(LK.ApathyRR), patch));
			iconList.VisualChildren.Add(new PatchValueChainTooltipStat("Icons.Danger", Model.Danger, L.Get(LK.Danger), patch));
            iconList.VisualChildren.Add(new FertilityStatControl("Icons.Fertility", Model));
			// Flora is a plain number, so it is wrapped in a ValueChain to fit the same stat row
			// type as the others.
			iconList.VisualChildren.Add(new PatchValueChainTooltipStat("Icons.Flora", new ValueChain((float)Model.Flora), L.Get(LK.Flora), patch));

			txtTypeAndOwner = new TextBlock(BuildTypeAndOwnerText())
			{
				Style = "PatchTooltip.Text",
				Margin = new Vector4(7, 4, 7, 0),
			};
			box.VisualChildren.Add(txtTypeAndOwner);

			// The panel has to exist before the existing sources are added to it on the next line.
			this.influencingAnimalsPanel = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Vector4(0, 2, 0, 0) };
			// Sources already present are added now; later ones arrive through
			// OnInfluencingAnimalsChanged.
			Model.InfluencingAnimalSources.Foreach(AddAnimalInfluence);

			VisualChildren.Add(box);
			VisualChildren.Add(influencingAnimalsPanel);

			Model.PropertyChanged[PatchProperties.Owner] += OnOwnerOrTypeChanged;
			Model.PropertyChanged[PatchProperties.Type] += OnOwnerOrTypeChanged;
			Model.InfluencingAnimalSources.CollectionChanged += OnInfluencingAnimalsChanged;
		}

		private void OnInfluencingAnimalsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Added items get icons first, then removed items lose theirs; either list may be null
			// depending on the change kind.
			if (e.NewItems != null) e.NewItems.OfType<AnimalSourceAsset>().Foreach(AddAnimalInfluence);
			if (e.OldItems != null) e.OldItems.OfType<AnimalSourceAsset>().Foreach(RemoveAnimalInfluence);
		}

		/// <summary>
		/// Adds an animal to the influence list.
		/// </summary>
		private void AddAnimalInfluence(AnimalSourceAsset source)
		{
			// The animal definition's visual name selects its description, whose small-icon name
			// selects the sprite in the portrait atlas.
			var visualDescription = animalDescriptionDatabase[source.Definition.VisualName];

			var sprite = animalImageAtlas.Sprites[visualDescription.SmallIcon];

			var image = new Image
			{
				Texture = sprite.Texture,
				ToolTip = visualDescription.Name,
				Style = "PatchWindow.Animals.Icon"
			};

			//Clip the image by hand, as the UI cannot
			float aspect = sprite.SourceRectangle.Width / (float)sprite.SourceRectangle.Height;
			// Scales the longer side to 16 pixels, e.g. a 32x20 sprite has aspect 1.6, scale 0.5
			// and ends 16x10; a square 24x24 sprite has aspect 1, takes the height branch and ends
			// 16x16.
			float scale = aspect > 1f ? 16f / sprite.SourceRectangle.Width : 16f / sprite.SourceRectangle.Height;

			image.SourceRectangle = sprite.SourceRectangle;
			image.Width = sprite.SourceRectangle.Width * scale;
			image.Height = sprite.SourceRectangle.Height * scale;

			influencingAnimalsPanel.VisualChildren.Add(image);
			// Recorded so RemoveAnimalInfluence can find this exact image later.
			animalToImage.Add(source, image);
		}

		/// <summary>
		/// Removes an animal from the influence list.
		/// </summary>
		private void RemoveAnimalInfluence(AnimalSourceAsset source)
		{
			// The indexer throws if the source was never added, so removal relies on every source
			// having passed through AddAnimalInfluence.
			var image = animalToImage[source];
			image.Destroy();
			animalToImage.Remove(source);
		}

		protected override void OnUnload()
		{
			base.OnUnload();
			// Mirrors the three subscriptions made at the end of OnLoad.
			Model.PropertyChanged[PatchProperties.Owner] -= OnOwnerOrTypeChanged;
			Model.PropertyChanged[PatchProperties.Type] -= OnOwnerOrTypeChanged;
			Model.InfluencingAnimalSources.CollectionChanged -= OnInfluencingAnimalsChanged;
		}

		private string BuildTypeAndOwnerText()
		{
			// The upper-cased enum name forms the localization key, e.g. Grass becomes GRASS.
			string type = Model.Type.ToString().ToUpper();

			string text = "";
			// Only grass splits on water: Water above zero gives UI_PATCHTYPE_GRASS_WET, otherwise
			// UI_PATCHTYPE_GRASS_DRY.
			if (Model.Type == PatchType.Grass)
			{
				if (Model.Water > 0)
				{
					text += L.Get(LHelper.Parse("UI_PATCHTYPE_" + type + "_WET"));
				}
				else
				{
					text += L.Get(LHelper.Parse("UI_PATCHTYPE_" + type + "_DRY"));
				}
			}
			else
			{
				text += L.Get(LHelper.Parse("UI_PATCHTYPE_" + type));
			}

			// An owner, when present, is appended after a comma; an unowned patch shows only its
			// type.
			if (Model.Owner != null) text += ", " + Model.Owner.Name;
			return text;
		}

		private void OnOwnerOrTypeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			// The whole line is rebuilt because owner and type both feed one text.
			txtTypeAndOwner.Text = BuildTypeAndOwnerText();
		}

		protected override void OnArrange(Vector2 position, Vector2 size)
		{
			base.OnArrange(position, size);
		}

		protected override Vector2 OnMeasure(Vector2 availableSize)
		{
			return base.OnMeasure(availableSize);
		}

	}
}
