using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Thoughts
{
    /// <summary>
    /// Singleton registry holding one instance of every settlement thought in this assembly; a
    /// thought with a constructor taking the content manager gets it to load its settings.
    /// </summary>
    public class ThoughtReflectory : IEnumerable<IThought>
    {
        private readonly IThought[] thoughts;

        public static ThoughtReflectory Instance { get; private set; }

        public ThoughtReflectory(ContentManager contentManager)
        {
            if (Instance != null)
                throw new Exception("Cannot create multiple ThoughtReflectory's.");
            Instance = this;

            thoughts = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => typeof(IThought).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                .Select(t => (IThought)(t.GetConstructor(new[] { typeof(ContentManager) }) != null ? Activator.CreateInstance(t, contentManager) : Activator.CreateInstance(t)))
                .ToArray();
        }

        public IEnumerator<IThought> GetEnumerator()
        {
            return ((IEnumerable<IThought>)thoughts).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
