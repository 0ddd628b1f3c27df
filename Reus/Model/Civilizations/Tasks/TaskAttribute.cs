using System;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// Marks a TaskSettings class with the task it configures and where its content lies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TaskAttribute : Attribute
    {
        public TaskAttribute(Type task, string settingsLocation)
        {
            Task = task;
            SettingsLocation = settingsLocation;
        }

        public Type Task { get; private set; }
        public string SettingsLocation { get; private set; }
    }
}
