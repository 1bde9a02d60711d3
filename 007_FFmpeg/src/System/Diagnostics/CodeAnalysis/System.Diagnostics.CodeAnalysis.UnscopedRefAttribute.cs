/*
 * Internal UnscopedRefAttribute, recognized by the C# compiler by name, for methods, properties
 * and parameters.
 */
namespace System.Diagnostics.CodeAnalysis;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
internal sealed class UnscopedRefAttribute : Attribute
{
    public UnscopedRefAttribute() { }
}
