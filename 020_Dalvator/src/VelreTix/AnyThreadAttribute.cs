using System;

namespace VelreTix;

/// <summary>
/// Marks an object, method or property that can be used from any thread.
/// </summary>
[AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method |
    AttributeTargets.Property | AttributeTargets.Interface,
    Inherited = false)]
public sealed class AnyThreadAttribute : Attribute
{

}
