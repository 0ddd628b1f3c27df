/*
 * Keeps an observable list of the planet's mines in step with its patches. The constructor seeds
 * the list from patches whose special asset is a mine, snapshots each patch's mine into an array
 * indexed by patch.Index, and hooks each patch's Mine change notification, after which
 * OnPatchChanged swaps the old mine for the new one. MeetsRequirements is a static check a mine
 * must pass on a patch.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects;
using Reus.Model.Requirements;
using Reus.Model.Mines;
using Reus.Settings;
using Reus.Settings.Model;
using QuaviBex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using QuaviBex.Extensions;

namespace Reus.Model.Mines
{
    public class MineLogic
    {
        private readonly Planet planet;
        private readonly MineDefinitionDatabase definitions;

        [ContentSerializerIgnore]
        public MineDefinitionDatabase Definitions
        { get { return definitions; } }

        [ContentSerializerIgnore]
        public ObservableCollection<MineAsset> Mines { get; private set; }

        public MineLogic(Planet planet)
        {
            this.planet = planet;
            this.definitions = ModelSettings.Instance.MineDefinitions;
            this.Mines = new ObservableCollection<MineAsset>(planet.Surface.Select(a => a.SpecialAsset).OfType<MineAsset>().NotNull());
            // One slot per patch, so every patch.Index must lie below the surface count.
            this.patchMineAsset = new MineAsset[planet.Surface.Count];
            foreach (var patch in planet.Surface)
            {
                patchMineAsset[patch.Index] = patch.Mine;
                patch.PropertyChanged[PatchProperties.Mine] += OnPatchChanged;
            }
        }

        /// <summary>
        /// Last known mine per patch, used to find what to remove when a patch's mine changes.
        /// </summary>
        private MineAsset[] patchMineAsset;

        private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            var p = (Patch)sender;
            var oldMine = patchMineAsset[p.Index];
            if (oldMine != null)
                this.Mines.Remove(oldMine);
            var newMine = p.Mine;
            patchMineAsset[p.Index] = newMine;
            // The Contains check keeps the same asset from being listed twice.
            if (newMine != null && !this.Mines.Contains(newMine))
                this.Mines.Add(newMine);
        }

        public MineAsset PlaceMine(MineDefinition definition, Patch patch, ScalableAssetStatWrapper levelBonusses, IAspectHandleProvider[] aspects = null, bool isEvolution = false)
        {
            var mineAsset = new MineAsset(definition, levelBonusses, aspects, isEvolution);
            // Mines is not edited here; it changes only through OnPatchChanged.
            patch.Slots.SpecialAssetSlot.Asset = mineAsset;
            return mineAsset;
        }

        public static FailureReason MeetsRequirements(MineDefinition mine, Patch patch, MineAsset existingInstance)
        {
            // City centers and patches with a challenge are refused before any requirement runs.
            if (patch.IsCityCenter || patch.HasChallenge)
                return FailureReason.NotEnoughRoom;

            FailureReason returnReason;
            // The first failing requirement's reason is returned, so requirement order decides
            // which reason is reported.
            foreach (var requirement in mine.Requirements)
                if ((returnReason = requirement.CheckGrowthRequirements(mine, patch.Planet, patch, existingInstance)) != FailureReason.None)
                    return returnReason;

            return FailureReason.None;
        }
    }
}
