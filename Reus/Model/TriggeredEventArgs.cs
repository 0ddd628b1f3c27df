/*
 * Event argument types: a named trigger, a named animation event that AnimationContext records and
 * matches, and an animation end carrying a looping flag.
 */
using System;
using System.Xml.Serialization;

namespace Reus.Model
{
    public class TriggeredEventArgs : EventArgs
    {
        public TriggeredEventArgs(string name)
        {
            this.Name = name;
        }
        public string Name { get; private set; }
    }
}

namespace Reus.Model.Giants
{
    public class NamedEventArgs : EventArgs
    {
        public NamedEventArgs(string name)
        {
            this.Name = name;
        }
        public string Name { get; private set; }
    }
    public class AnimationEndEventArgs : EventArgs
    {
        /// <summary>
        /// AnimationContext counts every end the same, whatever IsLooping says.
        /// </summary>
        public AnimationEndEventArgs(bool isLooping)
        {
            this.IsLooping = isLooping;
        }
        public bool IsLooping { get; private set; }
    }
}
