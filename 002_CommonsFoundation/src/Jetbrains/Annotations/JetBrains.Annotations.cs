/*
 * Flag enums whose combined members are bitwise unions of the single bits, so
 * ImplicitUseKindFlags.Default is 1 | 2 | 4 = 7.
 */
using System;

namespace Jetbrains.Annotations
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
    /// <summary>
    /// Equals 1 | 2 = 3, so it covers both the target and its members.
    /// </summary>
    WithMembers = Itself | Members
  }
}
