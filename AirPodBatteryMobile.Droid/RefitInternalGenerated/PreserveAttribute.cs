/*
 * Declares a sealed marker attribute that can be placed on classes, structs, enums, interfaces,
 * delegates and most member kinds, and is excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;

namespace AirPodBatteryMobile.Droid.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage, System.AttributeUsage(System.AttributeTargets.Class |
      System.AttributeTargets.Struct | System.AttributeTargets.Enum |
      System.AttributeTargets.Constructor | System.AttributeTargets.Method |
      System.AttributeTargets.Property | System.AttributeTargets.Field |
      System.AttributeTargets.Event | System.AttributeTargets.Interface |
      System.AttributeTargets.Delegate)]
    sealed class PreserveAttribute : System.Attribute
    {
        /// <summary>
        /// Public flag fields, settable as named arguments in attribute usage, that default to
        /// false.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
