/*
 * Marker attribute with no members, applicable only to properties.
 */
using System;

namespace Dalvator;

[AttributeUsage(AttributeTargets.Property)]
public sealed class NotLoggedAttribute : Attribute
{
    
}
