/*
 * A thread-aware version of the dispose pattern: the flag is read and written with Interlocked,
 * and the check-and-set runs under two locks so only one caller goes on to Dispose(true).
 */
using System;

namespace Common
{
  public class SafeDisposable : ISafeDisposable
  {
    int isDisposed = 0;
    public bool IsDisposed
    {
      get
      {
        // Comparing 0 with 0 never changes the field; it only gives an atomic read.
        return System.Threading.Interlocked.CompareExchange(ref isDisposed, 0, 0) != 0;
      }
      private set
      {
        System.Threading.Interlocked.Exchange(ref isDisposed, Convert.ToInt32(value));
      }
    }

    public object DisposeLockObject
    {
      get;
    } = new Object();

    protected object InternalDisposeLockObject
    {
      get;
    } = new Object();

    public void Dispose()
    {
      lock (this.DisposeLockObject)
      {
        lock (InternalDisposeLockObject)
        {
          if (this.IsDisposed)
          {
            return;
          }

          this.IsDisposed = true;
        }
      }
      // Dispose(true) runs after both locks are released.
      try
      {
        this.Dispose(true);
      }
      catch(Exception ex)
      {
      }

      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    ~SafeDisposable()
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
