/*
 * Registers or unregisters the running executable under the current user's Run registry key, so
 * Windows starts it at logon with the -s argument.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VelreTix
{
    class AutostartHandler
    {
        private const string RegistryKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// The assembly name is the registry value name, so adding twice overwrites one entry.
        /// </summary>
        private static string AppName = Assembly.GetExecutingAssembly().GetName().Name;

        public AutostartHandler()
        {
         
        }

        public static void AddToStartup()
        {
            using var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
            if (key == null)
                throw new InvalidOperationException($"Failed to open {RegistryKeyPath}");

            string exePath = Application.ExecutablePath;
            key.SetValue(AppName, $"\"{exePath}\" -s");
        }

        public static void RemoveFromStartup()
        {
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true);
                // Unlike AddToStartup, failures here are logged instead of thrown, and an absent
                // value is skipped.
                if (key == null)
                    throw new InvalidOperationException($"Failed to open {RegistryKeyPath}");

                if (key.GetValue(AppName) != null)
                    key.DeleteValue(AppName);
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);
            }
        }
    }
}
