/*
 * Builds an object from a service provider; the result type is left open.
 */
using System;

namespace Dalvator;

public interface IDesignFactory
{
    object Create(IServiceProvider serviceProvider);
}
