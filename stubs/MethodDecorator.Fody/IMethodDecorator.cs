// Stand-in for the interface of the MethodDecorator.Fody package (not served). Without the Fody weaver
// nothing calls these members, so [UIThread] checks don't run.
using System;
using System.Reflection;

namespace MethodDecorator.Fody.Interfaces;

public interface IMethodDecorator
{
    void Init(object instance, MethodBase method, object[] args);
    void OnEntry();
    void OnExit();
    void OnException(Exception exception);
}
