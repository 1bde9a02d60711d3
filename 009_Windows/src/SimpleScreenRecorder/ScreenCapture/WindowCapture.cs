/*
 * Runs capture on its own thread and controls that thread's lifetime. StartCapture creates the
 * captureStarted event, launches Capture on a new thread and blocks until that thread sets the
 * event. StopCapture sets stopSignal, a field shared with the capture thread, then waits up to two
 * seconds for the thread to end. Dispose releases the source reader once.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using Microsoft.Win32.SafeHandles;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Media.MediaFoundation;
using Windows.Win32.System.Threading;
using Windows.Win32.System.Variant;
using Windows.Win32.UI.WindowsAndMessaging;

namespace SimpleScreenRecorder.ScreenCapture
{
    public unsafe partial class WindowCapture : IDisposable, IVideoCapture
    {
        private ComPtr<ID3D11Device> d3dDevice;
        private ComPtr<ID3D11DeviceContext> context;
        private ComPtr<ID3D11Texture2D> stagingTexture;
        private ComPtr<ID3D11Texture2D> overlayCaptureTexture;
        private ComPtr<IDXGIOutputDuplication> outputDup;
        IMFDXGIDeviceManager *dxgiDeviceManager;
        IDXGIOutput *output = null;

        private bool captureCursor;
        /// <summary>
        /// Static, so every WindowCapture instance shares this event and its handle.
        /// </summary>
        private static ManualResetEventSlim CaptureCursorEvent;
        private static SafeHandle? CaptureCursorEventHandle;
        private uint cursorHandle;

        CaptureState state;
        private MFSourceReader sourceReader;
        Thread captureThread;
        Thread frameThread;
        private ManualResetEventSlim captureStarted;
        private bool stopSignal;
        private EncoderPipeline pipe;
        private bool disposedValue;

        public void StartCapture()
        {
            this.captureStarted = new ManualResetEventSlim();
            var t = new Thread(() => this.Capture());
            this.captureThread = t;
            t.Start();
            // No timeout here, so StartCapture returns only after the capture thread sets
            // captureStarted.
            this.captureStarted.Wait();
        }

        public void StopCapture()
        {
            this.stopSignal = true;
            // StartCapture must run first, or captureThread is null. The Join result is discarded,
            // so this returns after at most two seconds even if the thread is still running.
            _ = this.captureThread.Join(timeout: new TimeSpan(0, 0, 2));
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls find disposedValue set and do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Reached only through Dispose(), where disposing is true.
                    this.sourceReader?.Dispose();
                }

                disposedValue = true;
            }
        }

        private int width;
        private int height;
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
