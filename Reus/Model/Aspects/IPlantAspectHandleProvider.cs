namespace Reus.Model.Aspects
{
    /// <summary>
    /// Marks an aspect that can be given to plants.
    /// </summary>
    public interface IPlantAspectHandleProvider : IAspectHandleProvider
    {
    }
}
