/*
 * Declares a named event that carries its time as a TimeSpan.
 */
using System;

namespace QuaviBex.SkeletalAnimation.Events
{
    public interface IEvent : INamedObject
    {
        TimeSpan Time { get; }
    }
}
