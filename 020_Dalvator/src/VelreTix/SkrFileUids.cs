/*
 * Hands out file UIDs one at a time from the list held in Settings, topping the list up from the
 * server whenever it runs low. PopNext and Drop each take a static one-slot semaphore, then
 * refresh, then remove a UID, so calls through this class run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelreTix
{
    class SkrFileUids
    {
        private Settings _settings;

        public SkrFileUids(Settings settings) { 
            _settings = settings;
        }

        public async Task<string> PopNext()
        {
            string result = null;

            await semaphore.WaitAsync();

            try {
                // A failed refresh is only logged, and the list is used as it stands.
                await UpdateAsync();    // Try to refresh the UID list

				// Get the first UID
				List<string> fileUids = _settings.FileUids;
				if (fileUids.Count() > 0) {
					result = fileUids[0];
				}
				else {
					// Reached when the list is still empty after the refresh, for example when the
					// server call failed and no UIDs were left.
					throw new Exception("Failed to receive file UID from the server.");
				}

				// Remove drops the first matching entry, and since result came from index 0, that
				// entry is the head.
				_settings.FileUids.Remove(result); // Take UID
			}
			finally {
                semaphore.Release();
            }

            return result;
        }

        private async Task<bool> UpdateAsync()
        {
            var isSuccessfull = false;

			try 
			{
				List<string> fileUids = _settings.FileUids;
				// With 2 UIDs left a fetch is made, and with 3 none is. The method returns false
				// both when no refresh was needed and when it failed.
				if (fileUids.Count < 3) { // Fewer than 3 left,
										  // so ask new ones
					var skrApiFileUids = new SkrApiFileUids();
					fileUids.AddRange(await skrApiFileUids.GetFileUids()); // Refresh uids

					isSuccessfull = true;
				}
			}
			catch (Exception ex)
            {
                AppLogger.Logger.Error("SkrFileUids: failed to update: " + ex.Message);
                isSuccessfull = false; // Uid refresh attempt failed
			}

            return isSuccessfull;
        }

        internal async Task Drop(string uid)
        {
            await semaphore.WaitAsync();

            try {
                await UpdateAsync();
                // Removes the given UID wherever it sits; an unknown UID leaves the list
                // unchanged.
                _settings.FileUids.Remove(uid); // Take UID
            }
            finally {
				semaphore.Release();
			}
		}

		/// <summary>
		/// Static, so every instance shares one lock; a count of 1 makes it an awaitable mutex.
		/// </summary>
		private static SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
	}
}
