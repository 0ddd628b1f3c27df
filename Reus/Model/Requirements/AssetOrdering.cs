namespace Reus.Model.Requirements
{
    /// <summary>
    /// Sort order of the nature asset kinds: plants first, then animals, then mines.
    /// </summary>
    public enum AssetOrdering
    {
        Floral,
        Animal,
        Mine
    }
}
