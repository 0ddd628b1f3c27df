/*
 * String names for events, grouped by the ability, asset or aspect they belong to, so that code
 * raising an event and code listening for it compare the same text. Most names join that owner to
 * the moment with an underscore, such as Created, Planted, Growth, Start, End, Damage or Heal. The
 * groups cover mines, flora, animals, terrain shaping by forest, mountain, ocean and swamp,
 * villages, earthquakes, famous flora and animals, aspects, and a set of effect and force events.
 */
namespace Reus.Model
{
    /// <summary>
    /// Being const, each value is compiled into the code that uses it, so a changed string reaches
    /// other assemblies only once they are rebuilt.
    /// </summary>
    public static class PatchEvents
    {
        public const string Boost = "Boost";

        // Mine
        public const string CreateMine_Created = "CreateMine_Created";

        // Flora
        public const string CreateFlora_Created = "CreateFlora_Created";
        public const string CollosalGene_Planted = "CollosalGene_Planted";

        //Animal
        public const string CreateAnimal_Created = "CreateAnimal_Created";
        /// <summary>
        /// Animals have a Created event and a separate Spawning event.
        /// </summary>
        public const string CreateAnimal_Spawning = "CreateAnimal_Spawning";

        //Forest
        public const string CreateForest_MakeForest = "CreateForest_MakeForest";
        public const string CreateForest_Growth = "CreateForest_Growth";

        //Mountain
        public const string CreateMountain_FirstHeightIncrease = "CreateMountain_FirstHeightIncrease";
        /// <summary>
        /// The first height increase has its own event, apart from later increases.
        /// </summary>
        public const string CreateMountain_HeightIncrease = "CreateMountain_HeightIncrease";
        /// <summary>
        /// Mountain and ocean each have an event for flattening the other's terrain.
        /// </summary>
        public const string CreateMountain_OceanFlattened = "CreateMountain_OceanFlattened";

        //Ocean
        public const string CreateOcean_HeightDecrease = "ChannelOcean_HeightDecrease";
        public const string CreateOcean_GroundRemoved = "CreateOcean_GroundRemoved";
        public const string CreateOcean_WaterCreated = "CreateOcean_WaterCreated";
        /// <summary>
        /// Ocean creation has separate events for the initial step and the first water, besides the
        /// ones for removing ground and creating water.
        /// </summary>
        public const string CreateOcean_Initial = "CreateOcean_Initial";
        public const string CreateOcean_FirstWater = "CreateOcean_FirstWater";
        public const string CreateOcean_MountainFlattened = "CreateOcean_MountainFlattened";

        //Village
        public const string CreateVillage_Created = "CreateVillage_Created";

        //Earthquake
        public const string Earthquake_Damage = "Earthquake_Damage";

        // Famous flora and animals
        public const string FatGene_Planted = "FatGene_Planted";
        public const string FlowerGene_Planted = "FlowerGene_Planted";
        public const string LushGene_Planted = "LushGene_Planted";
        /// <summary>
        /// Nature's Rest has start and end events, each split between the centre patch and the
        /// other patches.
        /// </summary>
        public const string NaturesRest_CenterPatchStart = "NaturesRest_CenterPatchStart";
        public const string NaturesRest_PatchStart = "NaturesRest_PatchStart";
        public const string NaturesRest_CenterPatchEnd = "NaturesRest_CenterPatchEnd";
        public const string NaturesRest_PatchEnd = "NaturesRest_PatchEnd";

        /// <summary>
        /// Differs from PredatorGene_Planted by one letter; the two are different strings.
        /// </summary>
        public const string PredatorGenes_Planted = "PredatorGenes_Planted";
        public const string PredatorGene_Planted = "PredatorGene_Planted";
        /// <summary>
        /// Spirit Rock has events for being planted, for damage and for its effect.
        /// </summary>
        public const string SpiritRock_Planted = "SpiritRock_Planted";
        public const string SpiritRock_Damage = "SpiritRock_Damage";
        public const string SpiritRock_Effect = "SpiritRock_Effect";
        public const string SucculentFruitGenetics_Planted = "SucculentFruitGenetics_Planted";

        public const string Aurora_Moved = "Aurora_Moved";
        public const string Aurora_Start = "Aurora_Start";
        /// <summary>
        /// Muck Bomb has a throw event, left and right hit events, and further down a plain hit
        /// event and an acid event.
        /// </summary>
        public const string MuckBomb_ThrowBomb = "MuckBomb_ThrowBomb";
        public const string MuckBomb_HitBomb_Left = "MuckBomb_HitBomb_Left";
        public const string MuckBomb_HitBomb_Right = "MuckBomb_HitBomb_Right";

        public const string ExoticLife_Created = "ExoticLife_Created";
        public const string Herbs_Created = "Herbs_Created";
        public const string CreateSwamp_MakeSwamp = "CreateSwamp_MakeSwamp";
        public const string CreateSwamp_Growth = "CreateSwamp_Growth";

        /// <summary>
        /// Each aspect has a Planted event; Fruit, Herd and Leaf also have one for their effect.
        /// </summary>
        public const string AspectOfTheToxic_Planted = "AspectOfTheToxic_Planted";       
        
        public const string AspectOfTheGrowth_Planted = "AspectOfTheGrowth_Planted";
        
        public const string AspectOfTheFruit_Planted = "AspectOfTheFruit_Planted";       
        public const string AspectOfTheFruit_Heal = "AspectOfTheFruit_Heal"; 
        
        public const string AspectOfTheHunt_Planted = "AspectOfTheHunt_Planted";       
        
        public const string AspectOfTheHerd_Planted = "AspectOfTheHerd_Planted";  
        public const string AspectOfTheHerd_PopulationBoost = "AspectOfTheHerd_PopulationBoost";   
        
        public const string AspectOfTheLeaf_Planted = "AspectOfTheLeaf_Planted";
        public const string AspectOfTheLeaf_Heal = "PatchEvents.AspectOfTheLeaf_Heal";

        public const string AspectOfTheNoble_Planted = "AspectOfTheNoble_Planted";
        public const string AspectOfTheCrystal_Planted = "AspectOfTheCrystal_Planted";
        public const string AspectOfTheHide_Planted = "AspectOfTheHide_Planted";
        public const string AspectOfTheSeismic_Planted = "AspectOfTheSeismic_Planted";
        public const string AspectOfThePredator_Planted = "AspectOfThePredator_Planted";
        public const string AspectOfTheReaction_Planted = "AspectOfTheReaction_Planted";

        public const string Monsoon_Start = "Monsoon_Start";
        public const string MuckBomb_PatchAcid = "MuckBomb_PatchAcid";
        public const string MuckBomb_Hit = "MuckBomb_Hit";
        /// <summary>
        /// One effect event for each asset kind: plant, animal and mineral.
        /// </summary>
        public const string CreatePlantEffect = "CreatePlantEffect";
        public const string CreateAnimalEffect = "CreateAnimalEffect";
        public const string CreateMineralEffect = "CreateMineralEffect";
        /// <summary>
        /// One Force event for a city and three for sizes: small, medium and large.
        /// </summary>
        public const string ForceCity = "ForceCity";
        public const string ForceSmall = "ForceSmall";
        public const string ForceMedium = "ForceMedium";
        public const string ForceLarge = "ForceLarge";

        public const string WaterSplash = "WaterSplash";
        public const string RumbleRock5 = "RumbleRock5";
    }
}
