/*
 * Fody MethodDecorator hook. Init stores the declaring type's full name and the member name,
 * falling back to "<unknown>". OnEntry then requires the UI thread through UIThread.Ensure, unless
 * AppDesignMode is on. OnExit and OnException do nothing.
 */
using System;
using System.Reflection;
using MethodDecorator.Fody.Interfaces;

namespace Dalvator;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
public sealed class UIThreadAttribute : Attribute, IMethodDecorator
{
    private string typeName = null!;
    private string memberName = null!;

    public void Init(object instance, MethodBase method, object[] args)
    {
        typeName   = method?.DeclaringType?.FullName ?? "<unknown>";
        memberName = method?.Name                    ?? "<unknown>";
    }

    public void OnEntry()
    {
        if (AppDesignMode.Enabled)
        {
            return;
        }

        Dalvator.UIThread.Ensure(typeName, memberName);
    }

    public void OnExit()                       {}
    public void OnException(Exception exception) {}
}
