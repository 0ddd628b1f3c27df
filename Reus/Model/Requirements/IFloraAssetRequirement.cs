namespace Reus.Model.Requirements
{
    /// <summary>
    /// Marks a requirement that content may put on flora assets.
    /// </summary>
    public interface IFloraAssetRequirement : IAssetRequirement
    {
    }
}
