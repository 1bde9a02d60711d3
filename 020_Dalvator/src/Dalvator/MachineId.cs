/*
 * Reads MachineGuid under HKLM\SOFTWARE\Microsoft\Cryptography in the 64-bit registry view,
 * rereading on every get and returning null if the key or value is missing.
 */
using Microsoft.Win32;

namespace Dalvator
{
    class MachineId
    {
        public static string? Id
        {
            get
            {
                using var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using var cryptographySubkey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                return cryptographySubkey?.GetValue("MachineGuid")?.ToString();
            }
        }
    }
}
