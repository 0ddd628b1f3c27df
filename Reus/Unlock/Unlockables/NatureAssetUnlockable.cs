/*
 * Links an unlockable to a nature asset, which may be a flora, animal or mine definition. The
 * constructor checks the three definition tables in that order and keeps the first match, whose
 * locked and unlocked texts this class exposes; a name found in none throws ArgumentException.
 * Lock state goes through the shared GlobalLockManager by name. CreateIcon searches the flora,
 * animal and mine view databases in the same order.
 */
using System;
using QuaviBex;
using Reus.Model;
using Microsoft.Xna.Framework.Content;
using Reus.View.Nature;
using Reus.Settings.Model;
using Reus.Model.Animals;
using Reus.View.Nature.Animals;
using Reus.Model.Mines;
using Reus.View.Nature.Mines;

namespace Reus.Unlock.Unlockables
{
    class NatureAssetUnlockable : IActualUnlockable
    {

        /// <summary>
        /// Set once in the constructor to whichever of the three definition types matched.
        /// </summary>
        NatureAssetDefinition assetDefinition;

        public GlobalLockManager LockManager
        {
            get; private set;
        }
        public string NatureAssetName
        {
            get;
            set;
        }

        public NatureAssetUnlockable(string name)
        {
            LockManager = Singleton<GlobalLockManager>.Instance;
            NatureAssetName = name;

            FloraAssetDefinition floraAsset;
            // Flora is checked first, so a name present in several tables resolves to its flora
            // definition.
            if (ModelSettings.Instance.FloraDefinitions.TryGet(NatureAssetName, out floraAsset))
            {
                assetDefinition = floraAsset;
                return;
            }

            AnimalDefinition animalAsset;
            if (ModelSettings.Instance.AnimalDefinitions.TryGet(NatureAssetName, out animalAsset))
            {
                assetDefinition = animalAsset;
                return;
            }

            MineDefinition mineAsset;
            if (ModelSettings.Instance.MineDefinitions.TryGet(NatureAssetName, out mineAsset))
            {
                assetDefinition = mineAsset;
                return;
            }

            throw new ArgumentException(string.Format("Could not find an asset named {0}", name));
        }

        #region IActualUnlockable Members

        public void UnlockData()
        {
            LockManager.UnlockNatureAsset(NatureAssetName);
        }

        public void LockData()
        {
            // Locking goes through LockedData, while unlocking calls the manager directly; both
            // are keyed by the asset name.
            LockManager.LockedData.LockNatureAsset(NatureAssetName);
        }

        public Icon CreateIcon(ContentManager contentManager)
        {
            var flora = contentManager.Load<RepresentationFactoryDatabase>("Settings/View/Flora");
            IFloraRepresentationFactory floraFac;
            // Each later database is loaded only when the earlier ones had no entry, and a name
            // found in none returns default(Icon).
            if(flora.TryGet(NatureAssetName, out floraFac))
                return floraFac.CreateIcon(contentManager);

            var animals = contentManager.Load<AnimalVisualDescriptionDatabase>("Settings/View/Animals");
            AnimalVisualDescription animalFac;
            if(animals.TryGet(NatureAssetName, out animalFac))
                return animalFac.Icon.CreateIcon(contentManager);

            var mines = contentManager.Load<MineVisualDescriptionDatabase>("Settings/View/Mines");
            var atlas = contentManager.Load<QuaviBex.Graphics.TextureAtlas>("Textures/Assets/Assets");
            MineVisualDescription mineFac;
            if (mines.TryGetValue(NatureAssetName, out mineFac))
                return mineFac.Icon.CreateIcon(contentManager);

            return default(Icon);
        }

        public string LockedText
        {
            get 
            {
                return assetDefinition.LockedText;
            }
        }

        public string UnlockedText
        {
            get 
            {
                return assetDefinition.UnlockedText;
            }
        }

        #endregion

        #region INamedObject Members

        public string Name
        {
            get 
            {
                return NatureAssetName;
            }
        }

        #endregion
    }
}
