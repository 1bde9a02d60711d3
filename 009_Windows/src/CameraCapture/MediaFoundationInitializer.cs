/*
 * Keeps Media Foundation started in lite mode for the object's lifetime: the constructor calls
 * MFStartup and Dispose calls MFShutdown, both on an MTA thread.
 */
using Common;
using static Windows.Win32.PInvoke;
using Windows.Win32.Foundation;

namespace CameraCapture
{
    public class MediaFoundationInitializer : BaseDisposable
    {
        public MediaFoundationInitializer()
        {
            ThreadEx.RunInMTA(() =>
            {
                MFStartup(MF_VERSION, MFSTARTUP_LITE).ThrowOnFailure("MFStartup()");
            });
        }

        protected override void Dispose(bool disposing)
        {
            ThreadEx.RunInMTA(MFShutdown);
        }
    }
}
