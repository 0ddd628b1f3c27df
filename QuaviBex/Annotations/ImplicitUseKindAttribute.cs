/*
 * Defines two bit-flag enums whose members combine with bitwise OR, and each Default is a preset
 * mix: kind Default is 1 | 2 | 4 = 7, and target WithMembers is 1 | 2 = 3.
 */
using System;

namespace QuaviBex.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        
        Access = 1,
        
        Assign = 2,
        
        InstantiatedWithFixedConstructorSignature = 4,
        
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        
        Itself = 1,
        
        Members = 2,
        
        WithMembers = Itself | Members
    }
}
