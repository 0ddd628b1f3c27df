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
        UpgradeConstructionActive
    }
}
