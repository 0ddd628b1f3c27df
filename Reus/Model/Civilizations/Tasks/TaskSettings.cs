namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// The content-loaded settings of a kind of task; subclasses carry TaskAttribute.
    /// </summary>
    public abstract class TaskSettings
    {
    }
}
