/*
 * Keys for a civilization's properties. Population, Wealth and Technology each pair a value with
 * Growth and a Total of their resource; Apathy, Toxicity and Greed pair theirs with Growth and RR.
 */
namespace Reus.Model.Civilizations
{
    public enum CivilizationProperties
    {
        Reach,
        Population,
        PopulationGrowth,
        TotalFood,
        Wealth,
        WealthGrowth,
        TotalValuables,
        Technology,
        TechnologyGrowth,
        TotalMechanics,
        Apathy,
        ApathyGrowth,
        ApathyRR,
        Toxicity,
        ToxicityGrowth,
        ToxicityRR,
        Greed,
        GreedGrowth,
        GreedRR,
        /// <summary>
        /// HP and Army each have a Max counterpart.
        /// </summary>
        HP,
        MaxHP,
        Penalty,
        Army,
        MaxArmy,
        ChallengesCompleted,
        RaisedGreed,
        DangerState,
        TotalDanger,
        DangerAcceptance,
        DangerPatrollingLevel,
        TotalFlora,
        CivType,
        Climate,
        Irrisponsibility,
         StatStrength,
        WarMarks,
        NumberOfPanicingGuys,
      
    }
}
