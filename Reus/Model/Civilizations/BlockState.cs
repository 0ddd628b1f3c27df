namespace Reus.Model.Civilizations
{
    /// <summary>
    /// The three upgrade stages follow on from Nothing.
    /// </summary>
    public enum BlockState
    { 
        Nothing,
        UpgradeConstructionPending, 
        UpgradeConstructionAssigned, 
        UpgradeConstructionActive,
        // The names the housing policy uses for the same states.
        NormalOperation = Nothing,
        UnderConstruction = UpgradeConstructionPending
    }
}
