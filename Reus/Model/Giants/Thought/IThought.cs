namespace Reus.Model.Giants.Thought
{
    /// <summary>
    /// Something a giant shows above its head, such as why it could not do what it was told.
    /// </summary>
    public interface IThought
    {
    }
}
