namespace Reus.Model
{
    /// <summary>
    /// Something on the planet that a giant's ability can target.
    /// </summary>
    public interface IItem
    {
    }
}
