/*
 * Marker attribute with no members or behavior of its own, for methods, properties, interfaces,
 * classes and structs.
 */
using System;
using MethodDecorator.Fody.Interfaces;

namespace Dalvator
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Struct,
        Inherited = false)]
    public sealed class AnyThreadAttribute : Attribute
    {
    }
}
