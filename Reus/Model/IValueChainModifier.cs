/*
 * A cloneable modifier with a priority that maps one float to another and reports changes.
 */
using System;

namespace Reus.Model
{
    public interface IValueChainModifier : ICloneable
    {
        ValueChainModifierPriority Priority { get; set; }
        float Modify(float value);
        event EventHandler Changed;
    }
}
