/*
 * Holds the fixed table of building visuals, which maps each building type to sprite paths for
 * forest, desert and swamp patches. GetVisual matches a BuildingProperty to an entry by Name, so
 * each entry's name must equal the name of the building type it draws; when nothing matches, it
 * falls back to Placeholder. Each visual also records whether it may be mirrored and which sprites
 * to use when decayed.
 */
using System.Collections.Generic;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using QuaviBex;

namespace Reus.View.Civilizations
{
    public static class BuildingVisuals
    {
        /// <summary>
        /// GetVisual returns this when no entry matches. It is not in All and may not be flipped.
        /// </summary>
        public static readonly BuildingVisual Placeholder = new("Placeholder", "idk", "idk", "idk", null, null, null, false);
        
        /// <summary>
        /// Entry for the None building type. It uses one sprite name for all three patch types and
        /// may not be flipped.
        /// </summary>
        public static readonly BuildingVisual None = new("None", "empty", "empty", "empty", null, null, null, false);
        
        /// <summary>
        /// The tent entries use one sprite for every patch type. Like every entry below, they pass
        /// null decay sprites, so Decay equals Sprite, and they leave mayFlip at its default of
        /// true.
        /// </summary>
        public static readonly BuildingVisual SmallTent1 =
            new("Small Tent 1", "Tents/tentje_Small01", "Tents/tentje_Small01", "Tents/tentje_Small01", null, null, null);
        
        public static readonly BuildingVisual SmallTent2 =
            new("Small Tent 2", "Tents/tentje_Small02", "Tents/tentje_Small02", "Tents/tentje_Small02", null, null, null);
        public static readonly BuildingVisual LargeTent1 =
            new("Large Tent 1", "Tents/Tent_Large01", "Tents/Tent_Large01", "Tents/Tent_Large01", null, null, null);
        
        public static readonly BuildingVisual LargeTent2 =
            new("Large Tent 2", "Tents/Tent_Large02", "Tents/Tent_Large02", "Tents/Tent_Large02", null, null, null);
        
        /// <summary>
        /// From here on, each entry names a different sprite path for forest, desert and swamp.
        /// </summary>
        public static readonly BuildingVisual SmallHouse1 = new("Small House 1", "Forest/house01",
            "Desert/desert_house_small", "Swamp/swamp_small_house", null, null, null);
        
        public static readonly BuildingVisual LargeHouse1 = new("Large House 1", "Forest/house02_addon_v1",
            "Desert/desert_house_large", "Swamp/swamp_medium_house", null, null, null);
        
        public static readonly BuildingVisual LargeHouse2 = new("Large House 2", "Forest/house02_addon_v2",
            "Desert/Desert_House02_large", "Swamp/swamp_large_house", null, null, null);
        public static readonly BuildingVisual Store1 = new("Store 1", "Forest/store01", "Desert/desert_store_carpets",
            "Swamp/swamp_shop01", null, null, null);
        public static readonly BuildingVisual Store2 = new("Store 2", "Forest/clothing01", "Desert/desert_store_food",
            "Swamp/swamp_shop02", null, null, null);
        public static readonly BuildingVisual LargeBuilding1 = new("Large Building 1", "Forest/church01",
            "Desert/desert_temple", "Swamp/Swamp_tower_01", null, null, null);
        public static readonly BuildingVisual LargeBuilding2 = new("Large Building 2", "Forest/Bank",
            "Desert/Large_desert_temple_04", "Swamp/Swamp_tower_02", null, null, null);
        public static readonly BuildingVisual LargeBuilding3 = new("Large Building 3", "Forest/Store_big",
            "Desert/Large_desert_temple_03", "Swamp/Swamp_tower_03", null, null, null);
        public static readonly BuildingVisual Field1 = new("Field 1", "Forest/props_wheat", "Desert/desert_field_corn",
            "Swamp/Swamp_field03", null, null, null);
        public static readonly BuildingVisual Field2 =
            new("Field 2", "Forest/props_crops", "Desert/desert_field_04", "Swamp/Swamp_field04", null, null, null);
        public static readonly BuildingVisual Field3 =
            new("Field 3", "Forest/props_flowers", "Desert/desert_prop_03", "Swamp/swamp_field01", null, null, null);
        public static readonly BuildingVisual Field4 = new("Field 4", "Forest/props_tomatoes",
            "Desert/desert_field_peppers", "Swamp/swamp_field02", null, null, null);
        public static readonly BuildingVisual Prop1 = new("Prop 1", "Forest/house01_prop06", "Desert/desert_prop_02",
            "Swamp/Swamp_prop_fish_table", null, null, null);
        public static readonly BuildingVisual Prop2 = new("Prop 2", "Forest/prop_box", "Desert/desert_prop_large_plant",
            "Swamp/Swamp_prop_feather_table", null, null, null);
        public static readonly BuildingVisual Prop3 = new("Prop 3", "Forest/Forest_prop_Waterwell",
            "Desert/desert_prop_medium_plant", "Swamp/Swamp_prop_fishnet", null, null, null);
        public static readonly BuildingVisual SmallOutbuilding = new("Small Outbuilding", "Forest/props_haystack",
            "Desert/desert_prop_01", "Swamp/swamp_prop", null, null, null);
        public static readonly BuildingVisual Outbuilding1 = new("Outbuilding 1", "Forest/house01_addon_01",
            "Desert/Outbuilding_desert_01", "Swamp/Outbuilding_swamp_01", null, null, null);
        public static readonly BuildingVisual Outbuilding2 = new("Outbuilding 2", "Forest/house01_addon_02",
            "Desert/Outbuilding_desert_02", "Swamp/Outbuilding_swamp_02", null, null, null);

        /// <summary>
        /// Default search list passed to GetVisual. An entry missing here resolves to Placeholder
        /// even if its field exists. Order matters only when two names are equal, since the first
        /// match wins.
        /// </summary>
        public static readonly List<BuildingVisual> All = new()
        {
            None,
            SmallTent1,
            SmallTent2, 
            LargeTent1,
            LargeTent2, 
            SmallHouse1,
            LargeHouse1,
            LargeHouse2,
            Store1,
            Store2,
            LargeBuilding1,
            LargeBuilding2,
            LargeBuilding3,
            Field1,
            Field2,
            Field3,
            Field4,
            Prop1,
            Prop2,
            Prop3,
            SmallOutbuilding,
            Outbuilding1,
            Outbuilding2
        };

        /// <summary>
        /// Linear search that returns the first visual whose Name equals buildingProperty.Name, or
        /// Placeholder when none does. An empty collection also yields Placeholder.
        /// </summary>
        public static BuildingVisual GetVisual(BuildingProperty buildingProperty, List<BuildingVisual> collection)
        {
            foreach (var s in collection)
            {
                if (s.Name == buildingProperty.Name)
                {
                    return s;
                }
            }

            return Placeholder;
        }
    }

    /// <summary>
    /// One visual: a name, sprite paths keyed by patch type, decay sprite paths and a flag allowing
    /// horizontal mirroring.
    /// </summary>
    public class BuildingVisual : INamedObject
    {
        /// <summary>
        /// Takes ready-made clusters; a null decay reuses the sprite cluster.
        /// </summary>
        public BuildingVisual(string name, PatchTypeCluster<string> sprite, PatchTypeCluster<string> decay, bool mayFlip = true)
        {
            this.Name = name;
            this.Sprite = sprite;
            this.MayFlip = mayFlip;
            this.Decay = decay ?? sprite;
        }

        /// <summary>
        /// Builds both clusters from three paths, one per patch type, and also passes spriteForest
        /// as each cluster's first argument. Only spriteDecayForest is checked: when it is null,
        /// Decay is the same cluster as Sprite and the desert and swamp decay paths are ignored.
        /// </summary>
        public BuildingVisual(string name, string spriteForest, string spriteDesert, string spriteSwamp,
            string spriteDecayForest, string spriteDecayDesert, string spriteDecaySwamp, bool mayFlip = true)
        {
            this.Name = name;

            this.Sprite = new PatchTypeCluster<string>(spriteForest, new Dictionary<PatchType, string>
            {
                { PatchType.Forest, spriteForest },
                { PatchType.Desert, spriteDesert },
                { PatchType.Swamp, spriteSwamp },
            });

            this.MayFlip = mayFlip;

            if (spriteDecayForest == null)
            {
                this.Decay = this.Sprite;
            }
            else
            {
                this.Decay = new PatchTypeCluster<string>(spriteForest, new Dictionary<PatchType, string>
                {
                    { PatchType.Forest, spriteDecayForest },
                    { PatchType.Desert, spriteDecayDesert },
                    { PatchType.Swamp, spriteDecaySwamp },
                });
            }
        }

        public PatchTypeCluster<string> Sprite { get; private set; }
        /// <summary>
        /// Read by MakeBuilding: false keeps a visual unmirrored unless its block is left-aligned.
        /// </summary>
        public bool MayFlip { get; private set; }
        public OcclusionHeight Height { get; private set; }
        public PatchTypeCluster<string> Decay { get; private set; }
        public string Name { get; private set; }
    }
}
