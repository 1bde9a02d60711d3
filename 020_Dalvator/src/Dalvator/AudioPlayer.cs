/*
 * Plays sound byte arrays through one SoundPlayer, which takes WAV data. Any sound already playing
 * is stopped first, and calls after disposal are ignored.
 */
using System.IO;
using System.Media;
using Common;

namespace Dalvator;

public class AudioPlayer : SafeDisposable
{
    private readonly SoundPlayer soundPlayer = new();

    public void PlayAsync(byte[] sound)
    {
        // Sharing the dispose lock keeps Dispose from freeing the player in the middle of a call.
        lock (InternalDisposeLockObject)
        {
            if (IsDisposed) return;
            
            soundPlayer.Stop();
            using var mem = new MemoryStream(sound);
            soundPlayer.Stream = mem;
            soundPlayer.Play();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) soundPlayer.Dispose();
    }
}
