/*
 * Declares an attribute for classes, constructors, delegates, enums, events, fields, interfaces,
 * methods, properties and structs that carries two boolean flags and has no behaviour of its own.
 */
using System.Diagnostics.CodeAnalysis;

namespace AirPodBattery.RefitInternalGenerated
{
    using System;
    
    /// <summary>
    /// Keeps the attribute type itself out of code coverage measurement.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
    [global::System.AttributeUsageAttribute((global::System.AttributeTargets.Class | 
        (global::System.AttributeTargets.Constructor | 
        (global::System.AttributeTargets.Delegate | 
        (global::System.AttributeTargets.Enum | 
        (global::System.AttributeTargets.Event | 
        (global::System.AttributeTargets.Field | 
        (global::System.AttributeTargets.Interface | 
        (global::System.AttributeTargets.Method | 
        (global::System.AttributeTargets.Property | global::System.AttributeTargets.Struct))))))))))]
    sealed internal class PreserveAttribute : global::System.Attribute
    {

        /// <summary>
        /// A public field can be set as a named argument where the attribute is applied, e.g.
        /// [Preserve(AllMembers = true)]; it is false unless set.
        /// </summary>
        public bool AllMembers;

        /// <summary>
        /// Also false by default; nothing in this class reads either flag.
        /// </summary>
        public bool Conditional;
        /// <summary>Initializes a new instance of the <see cref="PreserveAttribute" /> class.</summary>
        public PreserveAttribute()
        {
        }
    }
}
