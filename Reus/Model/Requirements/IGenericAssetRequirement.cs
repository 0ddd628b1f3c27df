namespace Reus.Model.Requirements
{
    /// <summary>
    /// Marks a requirement that content may put on any nature asset.
    /// </summary>
    public interface IGenericAssetRequirement : IAssetRequirement
    {
    }
}
