/*
 * Defines the timed events of a skeletal animation: a named event with a time, a spatial variant
 * carrying a transform and a transformation index, a sound variant, and a fixed end marker. Their
 * setters are internal, so only this assembly fills them in.
 */
namespace QuaviBex.SkeletalAnimation.Events
{
    using System;
    using Microsoft.Xna.Framework;

    public class NamedEvent : IEvent, INamedObject
    {
        public string Name { get; internal set; }
        public TimeSpan Time { get; internal set; }
    }

    public abstract class SpatialEvent : NamedEvent
    {
        public Vector2 Position { get; internal set; }
        public float Rotation { get; internal set; }
        public Vector2 Scale { get; internal set; }
        public int TransformationIndex { get; internal set; }

        /// <summary>
        /// Any negative index means the event is unattached. Index 0 counts as attached.
        /// </summary>
        public bool IsAttachedToJoint => TransformationIndex >= 0;
    }

    public class SoundEvent : SpatialEvent
    {
        public string EventName { get; internal set; }
    }

    public class EndEvent : IEvent, INamedObject
    {
        /// <summary>
        /// Only this assembly can create end markers. The time is fixed at construction, and the
        /// name is always "End".
        /// </summary>
        internal EndEvent(TimeSpan time)
        {
            Time = time;
        }

        public string Name => "End";
        public TimeSpan Time { get; private set; }
    }
}
