/*
 * Reward and penalty effects a civ challenge applies to a civilization, each through Apply(civ,
 * challenge). Three of them act on a Target variable: one adds a modifier to an efficiency chain,
 * one adds a bonus to a stat and one overwrites it. Each throws ArgumentOutOfRangeException for a
 * Target it does not handle. The ambassador effect checks the planet's giants and ambassadors to
 * decide whether to spawn a new ambassador, and the harmonious effect flags the civilization.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations.Challenges
{
    public class EfficiencyEffect : ICivChallengeEffectDescription
    {
        public float Modifier { get; set; }
        public CivilizationVariable Target { get; set; }

        public void Apply(Civilization civ, CivChallenge challenge)
        {
            // A single additive modifier at Initial priority, made before the switch and shared by
            // every handled target.
            var mod = new AdditiveValueChainModifier(this.Modifier, ValueChainModifierPriority.Initial);
            // Only the three InUse variables map to efficiency chains. The greed targets, which
            // the stat effects accept, throw here.
            switch (Target)
            {
                case CivilizationVariable.FoodInUse:
                    civ.PopulationEfficiency.Add(mod);
                    break;
                case CivilizationVariable.WealthInUse:
                    civ.WealthEfficiency.Add(mod);
                    break;
                case CivilizationVariable.TechnologyInUse:
                    civ.TechnologyEfficiency.Add(mod);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }

    public class StatBonusEffect : ICivChallengeEffectDescription
    {
        public float Bonus { get; set; }
        public CivilizationVariable Target { get; set; }

        public void Apply(Civilization civ, CivChallenge challenge)
        {
            // The InUse targets add to the current stat; the greed targets add to a value chain's
            // InitialValue. FoodGreed feeds Apathy, WealthGreed feeds Greed and TechGreed feeds
            // Toxicity. A negative Bonus subtracts.
            switch (Target)
            {
                case CivilizationVariable.FoodInUse:
                    civ.Population += this.Bonus;
                    break;
                case CivilizationVariable.WealthInUse:
                    civ.Wealth += this.Bonus;
                    break;
                case CivilizationVariable.TechnologyInUse:
                    civ.Technology += this.Bonus;
                    break;
                case CivilizationVariable.FoodGreed:
                    civ.Apathy.InitialValue += this.Bonus;
                    break;
                case CivilizationVariable.WealthGreed:
                    civ.Greed.InitialValue += this.Bonus;
                    break;
                case CivilizationVariable.TechGreed:
                    civ.Toxicity.InitialValue += this.Bonus;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("Target");
            }
        }
    }

    public class StatSetterEffect : ICivChallengeEffectDescription
    {
        public float Value { get; set; }
        public CivilizationVariable Target { get; set; }

        public void Apply(Civilization civ, CivChallenge challenge)
        {
            // Same target mapping as StatBonusEffect, but it assigns instead of adding, so
            // applying it twice leaves the same result as applying it once.
            switch (Target)
            {
                case CivilizationVariable.FoodInUse:
                    civ.Population = this.Value;
                    break;
                case CivilizationVariable.WealthInUse:
                    civ.Wealth = this.Value;
                    break;
                case CivilizationVariable.TechnologyInUse:
                    civ.Technology = this.Value;
                    break;
                case CivilizationVariable.FoodGreed:
                    civ.Apathy.InitialValue = this.Value;
                    break;
                case CivilizationVariable.WealthGreed:
                    civ.Greed.InitialValue = this.Value;
                    break;
                case CivilizationVariable.TechGreed:
                    civ.Toxicity.InitialValue = this.Value;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }

    public class AmbassadorEffect : ICivChallengeEffectDescription
    {
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Ambassador")]
        public AmbassadorInfo[] Ambassadors;

        public void Apply(Civilization civ, CivChallenge challenge)
        {
            // Stops unless at least one giant on the planet holds fewer than Giant.MaxAmbassadors.
            // With no giants, Any is false and nothing spawns.
            if (!challenge.Civilization.Planet.Giants.Any(g => g.Ambassadors.Count() < Giants.Giant.MaxAmbassadors))
                return;

            // Episode 2 always yields the beginning ambassador and skips the planet-wide cap
            // below.
            if (challenge.Civilization.Episode == 2)
            {
                civ.Planet.Ambassadors.Add(new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Beginning Ambassador"], challenge.Civilization.Center));
                return;
            }

            // Caps giant-held plus planet-held ambassadors at Level * 4 + 2. At Level 1 the limit
            // is 6, so an ambassador spawns only while the total is 5 or fewer.
            if (challenge.Civilization.Planet.Giants.Sum(g => g.Ambassadors.Count()) + challenge.Civilization.Planet.Ambassadors.Count() < challenge.Description.Level * 4 + 2)
            {
                // Values below 50 pick the Ambassador definition for the civilization type, the
                // rest the Ambassadress one.
                var randInt = RandomHelper.NextInt32(0, 100);
                // Types other than Forest, Desert and Swamp match no case and spawn nothing.
                switch (challenge.Civilization.CivilizationType)
                {
                    case PatchType.Forest:
                        if (randInt < 50)
                            civ.Planet.Ambassadors.Add(new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Forest Ambassador"], challenge.Civilization.Center));
                        else
                            civ.Planet.Ambassadors.Add(new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Forest Ambassadress"], challenge.Civilization.Center));
                        break;
                    case PatchType.Desert:
                        if (randInt < 50)
                            civ.Planet.Ambassadors.Add(new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Desert Ambassador"], challenge.Civilization.Center));
                        else
                            civ.Planet.Ambassadors.Add(new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Desert Ambassadress"], challenge.Civilization.Center));
                        break;
                    case PatchType.Swamp:
                        if (randInt < 50)
                            civ.Planet.Ambassadors.Add(new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Swamp Ambassador"], challenge.Civilization.Center));
                        else
                            civ.Planet.Ambassadors.Add(new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Swamp Ambassadress"], challenge.Civilization.Center));
                        break;
                }
            }
        }
    }

    public class HarmoniousEffect : ICivChallengeEffectDescription
    {
        public bool Harmonious { get; set; }

        /// <summary>
        /// Sets Harmonious to true on the civ it is given; nothing here sets it back to false.
        /// </summary>
        public void Apply(Civilization civ, CivChallenge challenge)
        {
            civ.Harmonious = true;
        }
    }

    /// <summary>
    /// Pairs an ambassador name with a Chance; this is the item type of
    /// AmbassadorEffect.Ambassadors.
    /// </summary>
    public class AmbassadorInfo
    {
        public string Ambassador { get; set; }
        public float Chance { get; set; }
    }
}
