/*
 * Defines the identifiers for giant abilities, their categories, and the slots a giant holds
 * abilities in.
 */
using System;
using Reus.IO;

namespace Reus.Settings.Model
{
    public enum Ability
    {
        /// <summary>
        /// Void is 0, so an Ability field that is never set reads as Void. The members have no
        /// explicit values, so inserting one shifts the number of every later member wherever an
        /// Ability is stored as an integer.
        /// </summary>
        Void,

        Move,
        PickupAmbassador,

        CreateOcean,
        RaiseMountain,

        PlantFruitTree,
        PlantHerbs,

        SuperBoulder,

        CreateSavannah,

        ExoticAnimals,
        DomesticLife,

        HealingTotem,
        SpiritRock,

        Earthquake,

        ChemicalRocks,

        Aurora,
        PreciousMetals,
        MuckBomb,

        AspectOfTheHerd,
        AspectOfTheHunt,
        AspectOfTheToxic,
        AspectOfTheFruit,
        AspectOfTheGrowth,
        AspectOfTheLeaf,
        AspectOfTheNoble,
        AspectOfTheExotic,
        AspectOfTheReaction,
        AspectOfThePredator,
        AspectOfTheDeep,

        CreateSwamp,
        CreateVillage,
        CreateForest,

        AquaticAnimal,

        NaturesRest,

        CreateNicePlace,

        PissCivOff,

        Migrate,
        SpreadFertility,
        HallowRain,
        AspectOfTheSeismic,
    }
    public enum AbilityCategory
    {
        /// <summary>
        /// None is 0, which is the value of any category field left unset.
        /// </summary>
        None,

        Food,
        Support,
        
        Plants,
        Evolution,
        
        AnimalsFood,
        Mines,
    
        Valuables,
        Fighting,

        AnimalsValuables,
        War,
    
        Mechanics,
    }
    public enum AbilitySlot
    {
        /// <summary>
        /// Signature through BlueMoon are 0 to 6 and None is 7. Each alias below reuses one of 0 to
        /// 6, so an alias compares equal to its primary name, and ToString may print either name.
        /// </summary>
        Signature,
        RedSun, RedMoon,
        YellowSun, YellowMoon,
        BlueSun, BlueMoon,
        None,
        // The tutorial scripts name the seven slots as another version did, in this order.
        Absorb = Signature, Chill = RedSun, Conquer = RedMoon, Flood = YellowSun, Grow = YellowMoon, Plant = BlueSun, RockBuilder = BlueMoon,
        SpreadDestroy = Signature, SubPatchSize = RedSun, SpawnClam = RedMoon, EffectImpact = YellowSun, RainPower = YellowMoon, Elevate = BlueSun, LightningSpawn = BlueMoon,
        /// <summary>
        /// This last set has only four aliases, covering Signature, RedSun, RedMoon and YellowSun.
        /// </summary>
        Q = Signature, V = RedSun, D = RedMoon, R = YellowSun,
    }
}
