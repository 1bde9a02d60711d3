using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelreTix.UseCases
{
    /// <summary>
    /// Base classe for singleton commands implementation
    /// </summary>
    /// <remarks>
    /// Make sense to use this command to prevent subsequent clicks or keyboard hits.
    /// </remarks>
    public abstract class SingletonCommandBase
    {
        /// <summary>
        /// Runs only while the semaphore is held, so at most one run per semaphore happens at a
        /// time.
        /// </summary>
        protected abstract Task _ExecuteSingle();
        protected abstract SemaphoreSlim Semaphore{ get; }

        public async Task Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");
            // A zero timeout makes WaitAsync return false at once if another run holds the
            // semaphore, so a repeated click or key press is dropped, not queued.
            if (await Semaphore.WaitAsync(TimeSpan.FromSeconds(0)))
            {
                try
                {
                    await _ExecuteSingle();
                }
                finally
                {
                    // Released in finally, so an exception in the body does not block every later
                    // run.
                    Semaphore.Release();
                }
            }
            else
            {
                AppLogger.Logger.Info($"{GetType().Name}: End : second instance");
                return;
            }
            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
