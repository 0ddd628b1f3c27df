/*
 * Defines achievement entries, each as an Unlockable subclass whose constructor sets a display
 * name, a Condition, an Achievement and, for some, an ActualUnlockable. Most conditions are
 * EvaluationCondition predicates over the planet, built from prosperity thresholds, civilization
 * counts, patch or ambassador counts and an exact TimeLimit. Commerce and Construction instead
 * take an InGameUnlockCondition that waits for a named project to complete. Entries with an
 * ActualUnlockable grant one or more nature assets by name. Entries without one set only the
 * achievement.
 */
using System;
using System.Linq;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.UnlockConditions.InGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    /// <summary>
    /// Needs both at least 175 planet prosperity and exactly one civilization, so a planet with
    /// zero civilizations fails as well, however prosperous.
    /// </summary>
    class ChosenPeople : Unlockable<EndGameUnlockCondition>
    {
        public ChosenPeople()
            : base("Chosen People")
        {
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 175 &&
                planet.Civilizations.Count == 1); // Could be that there are multiple (of equal size), but then this condition would not be achieved.

            // The three tiers of one animal are bundled in a single collection, so meeting the
            // condition grants all of them together.
            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Javelina"),
                new NatureAssetUnlockable("Great Javelina"),
                new NatureAssetUnlockable("Superior Javelina")
            );

            this.Achievement = Achievements.Chosen_People;
        }
    }

    class ClassicalEra : Unlockable<EndGameUnlockCondition>
    {
        public ClassicalEra()
            : base("Classical Era")
        {
            // Only total planet prosperity is tested, with no TimeLimit check, so a session of any
            // length can qualify.
            this.Condition = new EvaluationCondition(planet => planet.Prosperity >= 450);

            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Tapir"),
                new NatureAssetUnlockable("Great Tapir"),
                new NatureAssetUnlockable("Superior Tapir")
            );

            this.Achievement = Achievements.Classical_Era;
        }
    }

    class AncientCivilization : Unlockable<EndGameUnlockCondition>
    {
        public AncientCivilization()
            : base("Ancient Civilization")
        {
            // One civilization must reach 600 on its own; 400 plus 300 across two civilizations
            // does not pass. TimeLimit is compared for equality, so a 60-minute session fails even
            // with higher prosperity.
            this.Condition = new EvaluationCondition(planet =>
                planet.Civilizations.Any(c => c.Propsperity >= 600) &&
                planet.TimeLimit == TimeSpan.FromMinutes(30));

            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Kiwifruit"),
                new NatureAssetUnlockable("Great Kiwifruit"),
                new NatureAssetUnlockable("Superior Kiwifruit")
            );

            this.Achievement = Achievements.Ancient_Civilization;
        }
    }

    /// <summary>
    /// The swamp, desert and forest tiers set no ActualUnlockable, so meeting them yields only the
    /// achievement.
    /// </summary>
    class SwampChallengeBronze : Unlockable<EndGameUnlockCondition>
    {
        public SwampChallengeBronze()
            : base("Swamp Challenge: Bronze")
        {
            // This counts every ambassador whose type is not Swamp, summed over all giants, and
            // the total must be at most 4. Swamp ambassadors are unlimited. The cap applies to
            // the sum, so giants holding 3, 1 and 0 such ambassadors still pass with 4.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 2000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Swamp))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Swamp_Challenge_Bronze;
        }
    }

    class SwampChallengeSilver : Unlockable<EndGameUnlockCondition>
    {
        public SwampChallengeSilver()
            : base("Swamp Challenge: Silver")
        {
            // Same ambassador cap and 60-minute limit as Bronze, with the threshold raised to
            // 3000, so every run passing Silver also passes Bronze.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 3000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Swamp))) <= 4); // <= 2 for each giant = 4 for each planet
            
            this.Achievement = Achievements.Swamp_Challenge_Silver;
        }
    }

    class SwampChallengeGold : Unlockable<EndGameUnlockCondition>
    {
        public SwampChallengeGold()
            : base("Swamp Challenge: Gold")
        {
            // The Gold tier differs from Silver only in its 4000 threshold.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 4000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Swamp))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Swamp_Challenge_Gold;
        }
    }

    /// <summary>
    /// Same shape as the swamp tiers, but Desert ambassadors are the free type and every other type
    /// counts toward the cap of 4.
    /// </summary>
    class DesertChallengeBronze : Unlockable<EndGameUnlockCondition>
    {
        public DesertChallengeBronze()
            : base("Desert Challenge: Bronze")
        {
            // One session scoring 4000 in 60 minutes with at most 4 non-Desert ambassadors meets
            // the Bronze, Silver and Gold checks together.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 2000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Desert))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Desert_Challenge_Bronze;
        }
    }

    class DesertChallengeSilver : Unlockable<EndGameUnlockCondition>
    {
        public DesertChallengeSilver()
            : base("Desert Challenge: Silver")
        {
            // Two giants holding 3 non-Desert ambassadors each give a sum of 6, which fails every
            // Desert tier regardless of prosperity.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 3000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Desert))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Desert_Challenge_Silver;
        }
    }

    class DesertChallengeGold : Unlockable<EndGameUnlockCondition>
    {
        public DesertChallengeGold()
            : base("Desert Challenge: Gold")
        {
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 4000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Desert))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Desert_Challenge_Gold;
        }
    }

    /// <summary>
    /// Forest tiers leave Forest ambassadors uncounted and cap all others at 4 across the
    /// planet.
    /// </summary>
    class ForestChallengeBronze : Unlockable<EndGameUnlockCondition>
    {
        public ForestChallengeBronze()
            : base("Forest Challenge: Bronze")
        {
            // An ambassador whose Definition.Type is Forest adds 0 to the sum through the negated
            // type test. Any other type adds 1.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 2000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Forest))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Forest_Challenge_Bronze;
        }
    }

    class ForestChallengeSilver : Unlockable<EndGameUnlockCondition>
    {
        public ForestChallengeSilver()
            : base("Forest Challenge: Silver")
        {
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 3000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Forest))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Forest_Challenge_Silver;
        }
    }

    class ForestChallengeGold : Unlockable<EndGameUnlockCondition>
    {
        public ForestChallengeGold()
            : base("Forest Challenge: Gold")
        {
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 4000 &&
                planet.TimeLimit == TimeSpan.FromMinutes(60) &&
                planet.Giants.Sum(g => g.Ambassadors.Count(a => !(a.Definition.Type == AmbassadorType.Forest))) <= 4); // <= 2 for each giant = 4 for each planet

            this.Achievement = Achievements.Forest_Challenge_Gold;
        }
    }

    class OneHBronze : Unlockable<EndGameUnlockCondition>
    {
        public OneHBronze()
            : base("1-Hour Challenge: Bronze")
        {
            // The 1-hour tiers place no limit on ambassadors. A 60-minute run reaching 5000 meets
            // Bronze, Silver and Gold at once, while a session with any other TimeLimit meets
            // none.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 3000 && planet.TimeLimit == TimeSpan.FromMinutes(60));

            this.Achievement = Achievements.One_H_Bronze;
        }
    }

    class OneHSilver : Unlockable<EndGameUnlockCondition>
    {
        public OneHSilver()
            : base("1-Hour Challenge: Silver")
        {
            // Silver needs 4000, the same figure as the Gold tier of the terrain challenges.
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 4000 && planet.TimeLimit == TimeSpan.FromMinutes(60));

            this.Achievement = Achievements.One_H_Silver;
        }
    }

    class OneHGold : Unlockable<EndGameUnlockCondition>
    {
        public OneHGold()
            : base("1-Hour Challenge: Gold")
        {
            this.Condition = new EvaluationCondition(planet =>
                planet.Prosperity >= 5000 && planet.TimeLimit == TimeSpan.FromMinutes(60));

            this.Achievement = Achievements.One_H_Gold;
        }
    }

    class DiverseTown : Unlockable<EndGameUnlockCondition>
    {
        public DiverseTown()
            : base("Diverse Town")
        {
            // For each civilization, patches in its reach without a special asset are skipped.
            // Each remaining patch p counts when p.Owner's reach holds more than one patch whose
            // asset Definition.Name matches p's, and that count must be 0. For example, two
            // patches both holding an asset named X make each count 2, so the civilization fails.
            // A reach with no special assets passes. The TimeLimit test sits inside the Any
            // lambda, so it is checked per civilization with the same result for each.
            this.Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 400 &&
                c.Reach.Count(p => p.SpecialAsset != null && p.Owner.Reach.Count(p2 => p2.SpecialAsset != null && p2.SpecialAsset.Definition.Name == p.SpecialAsset.Definition.Name) > 1) == 0 && // Count how many have the same special asset as the current one. Counting itself once, so it should be greater than 1.
                planet.TimeLimit == TimeSpan.FromMinutes(30)));

            // The Pangolin tiers are granted together once any civilization meets the check above.
            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Pangolin"),
                new NatureAssetUnlockable("Great Pangolin"),
                new NatureAssetUnlockable("Superior Pangolin")
            );

            this.Achievement = Achievements.Diverse_Town;
        }
    }

    /// <summary>
    /// Uses InGameUnlockCondition rather than EndGameUnlockCondition. The condition is a
    /// ProjectCompletedCondition keyed by the project name string, so the string must match the
    /// project's name exactly.
    /// </summary>
    class Commerce : Unlockable<InGameUnlockCondition>
    {
        public Commerce()
            : base("Commerce")
        {
            // No ActualUnlockable is set here, so completing the Tradepost yields only the
            // achievement.
            this.Condition = new ProjectCompletedCondition("Tradepost");

            this.Achievement = Achievements.Commerce;
        }
    }

    class Construction : Unlockable<InGameUnlockCondition>
    {
        public Construction()
            : base("Construction")
        {
            // Works like Commerce, keyed to the Workshop project instead.
            this.Condition = new ProjectCompletedCondition("Workshop");

            this.Achievement = Achievements.Construction;
        }
    }

    class Civilized : Unlockable<EndGameUnlockCondition>
    {
        public Civilized()
            : base("Civilized")
        {
            // A single civilization at 250 or more is enough. The planet total is not consulted.
            this.Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 250));

            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Date Palm"),
                new NatureAssetUnlockable("Great Date Palm"),
                new NatureAssetUnlockable("Superior Date Palm")
            );

            this.Achievement = Achievements.Civilized;
        }
    }

    class CanyonCity : Unlockable<EndGameUnlockCondition>
    {
        public CanyonCity()
            : base("Canyon City")
        {
            // One civilization needs both 1000 prosperity and at least 8 patches of type Mountain
            // within its own reach. Mountain patches elsewhere on the planet do not count.
            this.Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1000 && c.Reach.Count(p => p.Type == PatchType.Mountain) >= 8));

            // Unlike the animal entries, this collection grants a single asset.
            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Coal")
            );

            this.Achievement = Achievements.Canyon_City;
        }
    }

    class Utopia : Unlockable<EndGameUnlockCondition>
    {
        public Utopia()
            : base("Utopia")
        {
            // Planet total prosperity is used, so several smaller civilizations can together reach
            // 6500, unlike the per-civilization checks of Civilized or Peaceful.
            this.Condition = new EvaluationCondition(planet => planet.Prosperity >= 6500);

            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Fluorite")
            );

            this.Achievement = Achievements.Utopia;
        }
    }

    class Peaceful : Unlockable<EndGameUnlockCondition>
    {
        public Peaceful()
            : base("Peaceful")
        {
            // WarMarks.Count() < 1 holds only when the sequence is empty, so a civilization at
            // 1250 with even one war mark fails, though another civilization may still pass.
            this.Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1250 && c.WarMarks.Count() < 1));

            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Orangutan")
            );

            this.Achievement = Achievements.Peaceful;
        }
    }

    class MassProduction : Unlockable<EndGameUnlockCondition>
    {
        public MassProduction()
            : base("Mass Production")
        {
            // Counts civilizations that each reach 500 and needs six or more. Five civilizations
            // at 900 each fail, while six at exactly 500 pass.
            this.Condition = new EvaluationCondition(planet => planet.Civilizations.Count(c => c.Propsperity >= 500) >= 6);

            // Cacao Tree is granted as a lone asset, like Coal, Fluorite and Orangutan above.
            this.ActualUnlockable = new UnlockablesCollection
            (
                new NatureAssetUnlockable("Cacao Tree")
            );

            this.Achievement = Achievements.Mass_Production;
        }
    }
}
