using System;

namespace Reus.Controller.Civilizations
{
    /// <summary>
    /// Declares a civilization policy: a number ordering the policies and a display name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PolicyAttribute : Attribute
    {
        public PolicyAttribute(int order, string name)
        {
            Order = order;
            Name = name;
        }

        public int Order { get; private set; }

        public string Name { get; private set; }
    }
}
