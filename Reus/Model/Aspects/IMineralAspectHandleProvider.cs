namespace Reus.Model.Aspects
{
    /// <summary>
    /// Marks an aspect that can be given to mines.
    /// </summary>
    public interface IMineralAspectHandleProvider : IAspectHandleProvider
    {
    }
}
