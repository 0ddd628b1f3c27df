/*
 * Builds the lower detail panel for a nature asset. The panel holds a row of stat icons chosen by
 * the asset's concrete type, an optional description, an activation panel for mines, a synergy
 * control for each rule set, and evolution buttons when the definition advertises evolutions. The
 * constructor only stores the asset and the action pump and sets the style. All child controls are
 * created in OnLoad, so they show the asset's state at load time. The action pump is used only by
 * the evolution buttons.
 */
using System;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.AssetRules;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using Reus.View.UI.PatchTooltip;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Detail.Asset
{
	/// <summary>
	/// Represents one NatureAsset. The Model property returns the asset passed to the constructor,
	/// which never changes afterwards.
	/// </summary>
	class AssetDetailControl : StackPanel, IRepresentation<NatureAsset>
	{
		private readonly NatureAsset asset;
		private readonly UserActionPump actionPump;

		public NatureAsset Model => asset;

		/// <summary>
		/// Keeps no reference to any parent. Bottom alignment makes the box sit at the bottom of
		/// the space its container gives it.
		/// </summary>
		public AssetDetailControl(NatureAsset asset, UserActionPump actionPump)
		{
			this.asset = asset;
			this.actionPump = actionPump;
			Style = "DetailWindow.Box.Overlay";
			
			VerticalAlignment = VerticalAlignment.Bottom;
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// This single row is shared by the three type checks below. Left padding and right
			// padding of 4 keep the icons off the box edges.
			var row1 = new FlowLayoutControl
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				Padding = new Vector4(4, 0, 4, 0)
			};

			VisualChildren.Add(row1);

			// These are separate ifs, not else-ifs, and each one adds its own set of icons. An
			// asset of some other type gets an empty row. Flora also shows Flora, animals also
			// show Range, and mines show neither.
			if (asset is FloraAsset flora)
			{
				row1.Children.Add(new ValueChainTooltipStat("Icons.Abundance", flora.Abundance, L.Get(LK.DetailWindowAbundanceToolTip)));
				row1.Children.Add(new ValueChainTooltipStat("Icons.Mechanics", flora.Mechanics, L.Get(LK.DetailWindowMechanicsToolTip)));
				row1.Children.Add(new ValueChainTooltipStat("Icons.Valuables", flora.Valuables, L.Get(LK.DetailWindowValuablesToolTip)));
				row1.Children.Add(new ValueChainTooltipStat("Icons.AbundanceRR", flora.ApathyRR, L.Get(LK.DetailWindowApathyRRToolTip)));
			    row1.Children.Add(new ValueChainTooltipStat("Icons.Flora", flora.Flora, L.Get(LK.DetailWindowFloraToolTip)));
                row1.Children.Add(new ValueChainTooltipStat("Icons.Danger", flora.Danger, L.Get(LK.DetailWindowDangerToolTip)));
			}
			if (asset is MineAsset mineAsset)
			{
				row1.Children.Add(new ValueChainTooltipStat("Icons.Abundance", mineAsset.Abundance, L.Get(LK.DetailWindowAbundanceToolTip)));
				row1.Children.Add(new ValueChainTooltipStat("Icons.Mechanics", mineAsset.Mechanics, L.Get(LK.DetailWindowMechanicsToolTip)));
				row1.Children.Add(new ValueChainTooltipStat("Icons.Valuables", mineAsset.Valuables, L.Get(LK.DetailWindowValuablesToolTip)));
				row1.Children.Add(new ValueChainTooltipStat("Icons.AbundanceRR", mineAsset.ApathyRR, L.Get(LK.DetailWindowApathyRRToolTip)));
 
      			row1.Children.Add(new ValueChainTooltipStat("Icons.Danger", mineAsset.Danger, L.Get(LK.DetailWindowDangerToolTip)));
			}
			if (asset is AnimalSourceAsset animal)
			{
			    row1.Children.Add(new ValueChainTooltipStat("Icons.Abundance", animal.Abundance, L.Get(LK.DetailWindowAbundanceToolTip)));
			    row1.Children.Add(new ValueChainTooltipStat("Icons.Mechanics", animal.Mechanics, L.Get(LK.DetailWindowMechanicsToolTip)));
			    row1.Children.Add(new ValueChainTooltipStat("Icons.Valuables", animal.Valuables, L.Get(LK.DetailWindowValuablesToolTip)));
			    row1.Children.Add(new ValueChainTooltipStat("Icons.AbundanceRR", animal.ApathyRR, L.Get(LK.DetailWindowApathyRRToolTip)));
 
      			row1.Children.Add(new ValueChainTooltipStat("Icons.Danger", animal.Danger, L.Get(LK.DetailWindowDangerToolTip)));
                row1.Children.Add(new ValueChainTooltipStat("Icons.AnimalRange", animal.Range, L.Get(LK.DetailWindowAnimalRange)));
			}
			// Children were added after the row was put into the visual tree, so its size is
			// marked for measuring again.
			row1.InvalidateMeasure();

			// Blank or whitespace descriptions produce no text block at all, rather than an empty
			// one.
			if (!string.IsNullOrWhiteSpace(asset.Definition.TextDescription))
			{
				var description = new RichTextBlock(asset.Definition.TextDescription)
				{
					WrapText = true,
					Font = "Game",
					HorizontalAlignment = HorizontalAlignment.Left,
					Margin = new Vector4(7, 4, 7, 0),
				};
				VisualChildren.Add(description);
			}
			
			// Show whether the mine is in use.
			if (asset is MineAsset mine && !string.IsNullOrWhiteSpace(mine.Definition.ActivationText))
			{
				// The panel style depends on InUse. ActivationText is parsed into a localization
				// key and then looked up. The reward text is added only while the mine is in use.
				var panel = new StackPanel
				{
					Orientation = Orientation.Horizontal,
					Style = mine.InUse ? "DetailWindow.ActivatedPanel" : "DetailWindow.NonActivatedPanel"
				};
				panel.VisualChildren.Add(new RichTextBlock(L.Get(LHelper.Parse(mine.Definition.ActivationText)))
					{Style = "DetailWindow.Synergy.Text"});
				
				if (mine.InUse)
				{
					var reward = new ContentControl
					{
						Style = "DetailWindow.Synergy.Reward",
						Content = new RichTextBlock(L.Get(LK.DetailWindowActivationReward)),
					};

					panel.VisualChildren.Add(reward);
				}
				
				VisualChildren.Add(panel);
			}
				
			// Create Synergy
			var header = new ContentControl
			{
				Style = "DetailWindow.BoxHeader.Synergy",
				Content = new TextBlock(L.Get(LK.DetailWindowSynergyTitle)),
				Margin = new Vector4(0, 6, 4, 0)
			};
			VisualChildren.Add(header);

			// Each rule set is paired with the handle whose Set is that same object.
			// FirstOrDefault returns null when the asset has no handle for the set, and that null
			// is passed to SynergyControl.
			foreach (IRuleSet ruleSet in asset.GetRules())
			{
				var synergy = new SynergyControl(ruleSet, asset.RuleHandles.FirstOrDefault(r => r.Set == ruleSet));
				VisualChildren.Add(synergy);
				// Non-mine assets always get enabled synergies. Mines get them only while InUse,
				// so a mine not in use shows its synergies greyed out.
				synergy.IsEnabled = asset is MineAsset == false || ((MineAsset) asset).InUse;
			}

			// The evolution header and buttons are skipped entirely when the definition advertises
			// no evolutions.
			if (asset.Definition.AdvertisedEvolutionDefinitions.Any())
			{
				var revolutionHeader = new ContentControl
				{
					Style = "DetailWindow.BoxHeader.Evolutions",
					Content = new TextBlock(L.Get(LK.DetailWindowEvolutionTitle)),
					Margin = new Vector4(0, 6, 4, 0),
				};
				VisualChildren.Add(revolutionHeader);
				var panel = new StackPanel
				{
					Orientation = Orientation.Vertical,
					HorizontalAlignment = HorizontalAlignment.Right
				};
				foreach (var evolution in Model.Definition.AdvertisedEvolutionDefinitions)
				{
					// Finds the live advertised evolution for this definition. It is null when
					// none matches, and the button still receives the definition itself.
					var roundImage = asset.AdvertisedEvolutions.FirstOrDefault(a => a.EvolutionDefinition == evolution);
					panel.VisualChildren.Add(new AssetEvolutionButton(asset, evolution, roundImage, actionPump));
				}
				VisualChildren.Add(panel);
			}
		}
	}

}
