/*
 * Bit-flag enums that describe how a member is used implicitly and whether the marking applies to
 * a type itself, its members or both.
 */
using System;

namespace JetBrains.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags : int
    {
        /// <summary>
        /// 7 combines Access, Assign and InstantiatedWithFixedConstructorSignature (1 | 2 | 4) and
        /// leaves out the value 8.
        /// </summary>
        Default = 7,
        
        Access = 1,
        
        Assign = 2,
        
        InstantiatedWithFixedConstructorSignature = 4,
        
        InstantiatedNoFixedConstructorSignature = 8,
    }
    
    [Flags]
    public enum ImplicitUseTargetFlags : int
    {
        Default = 1,
        
        Itself = 1,
        
        Members = 2,
        
        WithMembers = 3,
    }
}
