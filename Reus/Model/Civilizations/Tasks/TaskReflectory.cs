using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// Singleton registry of task settings, loaded once from the content named by each
    /// TaskSettings class's TaskAttribute and looked up by task type.
    /// </summary>
    public class TaskReflectory
    {
        private readonly Dictionary<Type, TaskSettings> settings = new Dictionary<Type, TaskSettings>();

        public static TaskReflectory Instance { get; private set; }

        public TaskReflectory(ContentManager contentManager)
        {
            if (Instance != null)
                throw new Exception("Cannot create multiple TaskReflectory's.");
            Instance = this;

            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsDefined(typeof(TaskAttribute), false)))
            {
                var attribute = (TaskAttribute)type.GetCustomAttributes(typeof(TaskAttribute), false).First();
                settings.Add(attribute.Task, (TaskSettings)contentManager.Load<object>(attribute.SettingsLocation));
            }
        }

        public TaskSettings this[Type task]
        {
            get { return settings[task]; }
        }
    }
}
