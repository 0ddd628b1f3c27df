namespace Reus.Model.Aspects
{
    /// <summary>
    /// Marks an aspect that can be given to animal sources.
    /// </summary>
    public interface IAnimalAspectHandleProvider : IAspectHandleProvider
    {
    }
}
