namespace Reus.Model.Requirements
{
    /// <summary>
    /// Marks a requirement that content may put on animal sources.
    /// </summary>
    public interface IAnimalAssetRequirement : IAssetRequirement
    {
    }
}
