using System;
using System.Security.Principal;


namespace VideoModuleContract
{
    public static class VideoModuleProtocol
    {
        /// <summary>
        /// Maximum command or event message size (in bytes).
        /// The longest message to expect is audioDeviceFailed.
        /// </summary>
        public const int MaxMessageSize = 65536;

        /// <summary>
        /// Obtains the name of the server-side pipe to create for the given app.
        /// 'appName' is ideally base on Application.ProductName, but needs to
        /// conform to the specs at:
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa365600.aspx
        /// </summary>
        public static string GetPipeName(string appName)
        {
            // An empty name would leave only the fixed suffix, so it is rejected.
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentException("Application name must not be null or empty.",
                    nameof(appName));
            }
            // The user's SID is appended so each Windows user gets a separate pipe and sessions of
            // different users never collide.
            using (WindowsIdentity id = WindowsIdentity.GetCurrent())
            {
                return $"{appName}VideoModulePipe_{id.User}"; // http://social.msdn.microsoft.com/Forums/vstudio/en-US/a46a6c24-ba24-420e-a879-5087b2892f5f/reconnecting-to-client-after-pipeexception-system-componentmodel-win32exception-the-pipe-is-being?forum=netfxbcl
            }
        }
    }
}
