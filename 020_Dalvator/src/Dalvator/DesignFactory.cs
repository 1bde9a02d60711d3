/*
 * Typed base for design-time factories; the explicit IDesignFactory.Create forwards to the typed
 * Create and returns its result as object.
 */
using System;

namespace Dalvator;

public abstract class DesignFactory<T> : IDesignFactory where T : notnull
{
    public abstract T Create(IServiceProvider serviceProvider);

    object IDesignFactory.Create(IServiceProvider serviceProvider)
    {
        return Create(serviceProvider);
    }
}
