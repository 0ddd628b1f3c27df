/*
 * A button offering one evolution of a nature asset. It shows the evolved form's icon and a
 * tooltip of that evolution's effects, and on click it queues an EvolveAssetAction. A null
 * advertiser marks the evolution as locked: the button starts disabled, shows the definition's
 * locked text, and never listens for availability changes. Otherwise the enabled state follows the
 * advertiser's IsAvailable, with the handler attached in OnLoad and detached in OnUnload. The icon
 * is resolved during load from the flora, animal or mine visual database, chosen by the asset's
 * type.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Reus.View.Nature;
using Reus.View.Nature.Animals;
using Reus.View.Nature.Mines;
using Reus.View.UI.Controls;

using Reus.Model;
using Reus.Model.Requirements;
using Reus.Localization;
using Reus.Actions;
using Reus.Settings.Model;
using Reus.Model.Mines;

using QuaviBex;
using QuaviBex.Graphics;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Reus.Settings.Controller;

namespace Reus.View.UI.Detail.Asset
{
	internal class AssetEvolutionButton : FancyButton
	{
		private readonly NatureAsset asset;
		private readonly INatureAssetEvolutionAdvertiser advertiser;
		private readonly NatureAssetDefinition evolution;
		private readonly UserActionPump actionPump;

		private ContentManager contentManager;
		private RepresentationFactoryDatabase floraRepresentationDatabase;
		private AnimalVisualDescriptionDatabase animalRepresentationDatabase;
		private MineVisualDescriptionDatabase mineRepresentationDatabase;

		/// <summary>
		/// Locked takes precedence over everything else. An asset that already has a pending
		/// evolution shows Disabled whatever the advertiser's availability. Only then does the base
		/// state apply.
		/// </summary>
		public override string VisualState
		{
			get
			{
				if (advertiser == null)
					return "Locked";

				if (asset.HasPendingEvolution)
					return "Disabled";

				return base.VisualState;
			}
		}

		public AssetEvolutionButton(NatureAsset asset, NatureAssetDefinition evolution, INatureAssetEvolutionAdvertiser advertiser, UserActionPump actionPump)
		{
			this.asset = asset;
			this.advertiser = advertiser;
			this.actionPump = actionPump;
			this.evolution = evolution;

			Style = "Detail.Evolution.Button";

			// This sets the starting state only; later changes arrive through OnIsAvailableChanged
			// once the control is loaded.
			IsEnabled = advertiser != null && advertiser.IsAvailable;

			string tooltipString = (advertiser != null) ? CreateTooltip(advertiser,evolution) : L.Get(LHelper.Parse(evolution.LockedText));
			ToolTip = tooltipString;

			
			Padding = new Vector4(12);

		}
		
		/// <summary>
		/// With spoiler tooltips off, this returns just the localized advertiser tooltip. Otherwise
		/// it keeps the first paragraph of that tooltip, then the effects header and a separator.
		/// Next come the nonzero stat fragments in placeholder order: food, wealth, tech, danger,
		/// awe, flora. After those it adds the mine activation text and up to two rule set
		/// descriptions. The @"\n" pieces are verbatim strings, so they hold a backslash followed
		/// by n, the same sequence the split below searches for.
		/// </summary>
		private string CreateTooltip(INatureAssetEvolutionAdvertiser advertiser, NatureAssetDefinition evolution)
		{
			if (!Settings<GameplaySettings>.Global.SpoilerTooltips)
			{
				return L.Get(LHelper.Parse(advertiser.Tooltip));
			}
			string foodUpgradeString = "";
			if (evolution.Abundance != 0)
			{
				// In explorer mode the explore bonus adds to the base value: Abundance 2 plus
				// ExploreAbundance 1.5 shows "3.5". The "#.##" format drops trailing zeros and a
				// leading zero, so 3 shows "3" and 0.5 shows ".5".
				float foodUpgrade = evolution.Abundance + (asset.Planet.Settings.ExplorerMode ? evolution.ExploreAbundance : 0);
				foodUpgradeString = foodUpgrade.ToString("#.##") + " [Icons.Food], ";
			}

			string wealthUpgradeString = "";
			if (evolution.Valuables != 0)
			{
				float wealthUpgrade = evolution.Valuables + (asset.Planet.Settings.ExplorerMode ? evolution.ExploreValuables : 0);
				wealthUpgradeString = wealthUpgrade.ToString("#.##") + " [Icons.Wealth], ";
			}

			string techUpgradeString = "";
			if (evolution.Mechanics != 0)
			{
				float techUpgrade = evolution.Mechanics + (asset.Planet.Settings.ExplorerMode ? evolution.ExploreMechanics : 0);
				techUpgradeString = techUpgrade.ToString("#.##") + " [Icons.Tech], ";
			}

			string aweupgradeString = "";
			if (evolution.ApathyRR != 0)
			{
				// Awe and danger have no explorer bonus and are shown as stored.
				float apathyRRUpgrade = evolution.ApathyRR;
				aweupgradeString = apathyRRUpgrade.ToString("#.##") + " [Icons.Awe], ";
			}

			string dangerupgradeString = "";
			if (evolution.Danger != 0)
			{
				float dangerUpgrade = evolution.Danger;
				dangerupgradeString = dangerUpgrade.ToString("#.##") + " [Icons.Danger], ";
			}



			string floraupgradeString = "";
			// Only flora definitions carry a flora bonus; for any other definition this fragment
			// stays empty.
			FloraAssetDefinition floraEvolution = evolution as FloraAssetDefinition;
			if (floraEvolution != null)
			{
				if (floraEvolution.FloraBonus != 0)
				{
					float floraUpgrade = floraEvolution.FloraBonus;
					floraupgradeString = floraUpgrade.ToString("#.##") + " [Icons.Natura], ";
				}
			}
			
			string activationText = "";
			if (evolution is MineDefinition)
			{
				MineDefinition mineEvolution = (MineDefinition)evolution;
				if (mineEvolution.ActivationText != null)
				{
					activationText = @"\n" + L.Get(LHelper.Parse(mineEvolution.ActivationText));
				}
			}

			string ruleset0 = "";
			// Rule set 0 is followed by a blank-line sequence. Rule set 1 ends the tooltip, so it
			// gets none.
			if (evolution.RuleSets.Length > 0)
			{
				if (evolution.RuleSets[0].Description != null)
				{
					ruleset0 = L.Get(LHelper.Parse(evolution.RuleSets[0].Description)) + @"\n\n";
				}
			}

			string ruleset1 = "";
			if (evolution.RuleSets.Length > 1)
			{
				if (evolution.RuleSets[1].Description != null)
				{
					ruleset1 = L.Get(LHelper.Parse(evolution.RuleSets[1].Description));
				}
			}

			string strippedBaseText = L.Get(LHelper.Parse(advertiser.Tooltip));
			string effectLine = L.Get(LK.UI_EFFECTS);

			// Only the text before the first literal \n\n of the advertiser tooltip is kept, and
			// First() always finds it because Split returns at least one element.
			string finalTooltipString = string.Format(@"{0}\n\n" + effectLine + @"\n-----------------------------------\n{1}{2}{3}{4}{5}{6}{7}\n\n{8}{9}",
				 strippedBaseText.Split(new string[] { @"\n\n" }, StringSplitOptions.None).First(),
				 foodUpgradeString, wealthUpgradeString, techUpgradeString, dangerupgradeString, aweupgradeString,floraupgradeString, activationText, ruleset0, ruleset1);
			return finalTooltipString;
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			contentManager = Environment.Services.GetService<ContentManager>();

			floraRepresentationDatabase = contentManager.Load<RepresentationFactoryDatabase>("Settings/View/Flora");
			animalRepresentationDatabase = contentManager.Load<AnimalVisualDescriptionDatabase>("Settings/View/Animals");
			mineRepresentationDatabase = contentManager.Load<MineVisualDescriptionDatabase>("Settings/View/Mines");

			
			// The result is discarded; this call only loads the atlas through the content manager.
			contentManager.Load<TextureAtlas>("Textures/Assets/Assets");

			// set up the icon
			var typeIcon = new ScaleImage();
			
			Icon icon = new Icon();
			// Flags are tested in the order flora, animals, mines, and the first match wins. If
			// none match, the default empty Icon is used. Each lookup uses the evolution's
			// VisualName, not the current asset's.
			if (asset.AssetType.HasFlag(NatureAssetType.Flora))
			{
				icon = floraRepresentationDatabase[evolution.VisualName].CreateIcon(contentManager);
			}
			else if (asset.AssetType.HasFlag(NatureAssetType.Animals))
			{
				icon = animalRepresentationDatabase[evolution.VisualName].Icon.CreateIcon(contentManager);
			}
			else if (asset.AssetType.HasFlag(NatureAssetType.Mines))
			{
				icon = mineRepresentationDatabase[evolution.VisualName].Icon.CreateIcon(contentManager);
			}

			
			typeIcon.Texture = icon.Texture;
			typeIcon.SourceRectangle = icon.SourceRectangle;
			typeIcon.HorizontalAlignment = HorizontalAlignment.Center;
			typeIcon.VerticalAlignment = VerticalAlignment.Center;
			
			// set as content
			Content = typeIcon;

			// refresh when is available changes
			if (advertiser != null)
				advertiser.IsAvailableChanged += OnIsAvailableChanged;
			
		}

		protected override void OnUnload()
		{
			base.OnUnload();

			if (advertiser != null)
				advertiser.IsAvailableChanged -= OnIsAvailableChanged;
		}

		/// <summary>
		/// This handler is attached only when the advertiser is non-null, so it can read the
		/// advertiser directly.
		/// </summary>
		private void OnIsAvailableChanged(object sender, EventArgs e)
		{
			IsEnabled = advertiser.IsAvailable;
		}
		
		public override void OnLeftClick()
		{
			base.OnLeftClick();
			
			// The evolution is not applied here. It is queued on the action pump together with the
			// asset and the advertiser that offered it.
			actionPump.Queue(new EvolveAssetAction(asset, advertiser));
		}
	}
}
