using System;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using NAudio.CoreAudioApi;
using Windows.Win32.Foundation;
using Windows.Win32.Media.KernelStreaming;
using Windows.Win32.System.Com.StructuredStorage;
using Windows.Win32.System.Threading;
using Windows.Win32.System.Variant;

namespace SimpleScreenRecorder.AudioCapture
{
    public sealed partial class WasapiLoopbackCapture : IAudioCapture
    {
        TimeSpan latency;
        /// <summary>
        /// Indicates recording is in progress
        /// </summary>
        public bool Capturing { get; private set; }

        /// <summary>
        /// WaveFormat of captured audio.  Stereo 32 bit floating point audio.
        /// </summary>
        public WaveFormat WaveOutFormat { get; private set; }

        /// <summary>
        /// Indicates recorded data is available 
        /// </summary>
        public event EventHandler<WaveInEventArgs> DataAvailable;

        /// <summary>
        /// Indicates that all recorded data has now been received.
        /// </summary>
        public event EventHandler<StoppedEventArgs> RecordingStopped;

        Thread? captureThread;
        ManualResetEventSlim? captureStarted;
        bool stopSignal;

        public void StartCapture()
        {
            this.captureStarted = new ManualResetEventSlim();
            var t = new Thread(() => this.Capture());
            this.captureThread = t;
            t.Start();
            // Waits at most 500 ms for the capture thread to signal it has started; the result is
            // discarded, so a slow start does not block or fail the caller.
            _ = this.captureStarted.Wait(millisecondsTimeout: 500);
        }

        public void StopCapture()
        {
            // The capture thread is expected to poll this flag and leave its loop; nothing here
            // forces it to stop.
            this.stopSignal = true;
            // Bounded join: if the thread is still running after 500 ms, this returns anyway and
            // the thread may still be delivering data.
            this.captureThread?.Join(TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Dispose pattern for WasapiLoopbackCapture
        /// </summary>
        /// <param name="disposing"></param>
        void Disposing(bool disposing)
        {
            // Makes a repeated dispose a no-op.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // StopCapture is only called when the audio stream was started, so disposing an
                // idle capture never sets the stop flag or joins.
                if (this.audioStreamIsStarted == true)
                {
                    this.StopCapture();
                }

                // Sets the completion event so anything waiting on it is released before the event
                // handle is closed below.
                this.completionHandle?.SetEvent();
                this.Capturing = false;
                this.eventHandle?.Close();
            }

            this.disposed = true;
        }
    }
}
