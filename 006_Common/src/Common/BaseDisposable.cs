/*
 * Implements the dispose pattern: the public Dispose runs the virtual Dispose(true) once, while
 * the finalizer calls Dispose(false).
 */
namespace Common
{
  using System;

  public class BaseDisposable : IDisposable
  {
    public bool IsDisposed
    {
      get;
      private set;
    }

    public void Dispose()
    {
      if (this.IsDisposed)
      {
        return;
      }

      // Set before the virtual call so that repeat calls return early.
      this.IsDisposed = true;

      try
      {
        this.Dispose(true);
      }
      catch (Exception ex)
      {
      }

      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    ~BaseDisposable()
    {
      try
      {
        this.Dispose(false);
      }
      catch
      {
      }
    }
  }
}
