using System.IO;
using System.Media;
using Common;

namespace VelreTix
{
	/// <summary>
	/// Audio player wrapper
	/// </summary>
	public class AudioPlayer: SafeDisposable
	{
		private readonly SoundPlayer soundPlayer = new SoundPlayer();

		/// <summary>
		/// Play the sound
		/// </summary>
		/// <param name="sound">audio in PCM WAV format</param>
		public void PlayAsync(byte[] sound)
		{
			lock (InternalDisposeLockObject)
			{
				if (IsDisposed)
					return;

				// Stops any sound still playing so a new notification replaces it instead of
				// waiting.
				soundPlayer.Stop();
				// The stream is disposed once Play returns, so Play must load the whole buffer
				// before this block exits.
				using (var stream = new MemoryStream(sound))
				{
					soundPlayer.Stream = stream;
					soundPlayer.Play();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				soundPlayer.Dispose();
		}
	}
}
