using System;

namespace QuaviBex.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged for a property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
