/*
 * Memberless marker attribute for methods and parameters, which overriding methods inherit.
 */
using System;

namespace Reus.Settings.Controller.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute
    {
    }
}
