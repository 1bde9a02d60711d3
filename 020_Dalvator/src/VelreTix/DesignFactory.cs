/*
 * Lets design-time code call any generic DesignFactory through one non-generic Create that returns
 * object.
 */
using System;

namespace VelreTix;

public interface IDesignFactory
{
    object Create(IServiceProvider serviceProvider);
}

public abstract class DesignFactory<T> : IDesignFactory
{
   object IDesignFactory.Create(IServiceProvider serviceProvider) => Create(serviceProvider);

   public abstract T Create(IServiceProvider serviceProvider);
}
