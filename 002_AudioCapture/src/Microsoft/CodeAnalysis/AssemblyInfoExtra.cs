/*
 * Defines two internal attribute types under the Microsoft.CodeAnalysis and
 * System.Runtime.CompilerServices namespaces, and neither does more than hold its constructor
 * argument.
 */
using System;

#pragma warning disable IDE0130 // Namespace does not match folder structure

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}

#pragma warning restore IDE0130

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Stores the number given when the attribute is applied to a module.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
