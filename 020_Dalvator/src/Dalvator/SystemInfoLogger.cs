/*
 * Writes a snapshot of the machine to the log: Windows version, SMBIOS vendor and model, CPU, RAM,
 * monitor layout and the local UTC offset. LogSystemInfo runs each step in a fixed order. Every
 * step except the UTC offset catches its own exceptions and logs them as errors, so one
 * unavailable source does not stop the others. Data comes from read-only keys under
 * HKEY_LOCAL_MACHINE, from Win32 memory calls through the generated PInvoke class, and from
 * VirtualScreen.
 */
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.System.SystemInformation;

namespace Dalvator
{
    public class SystemInfoLogger
    {
        private readonly ILogger logger;

        public SystemInfoLogger(ILogger<SystemInfoLogger> logger) => this.logger = logger;

        public void LogSystemInfo()
        {
            LogWindowsVersion();
            LogSmbiosInfo();
            LogCpuModel();
            LogRamInfo();
            LogMonitorInfo();
            LogUtcOffset();
        }

        private void LogWindowsVersion()
        {
            try
            {
                // Opened read-only. A missing key becomes an exception, so it is reported through
                // the catch block below instead of failing silently.
                using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false)
                    ?? throw new InvalidOperationException(@"Registry key 'SOFTWARE\Microsoft\Windows NT\CurrentVersion' not found.");

                var buildNumber = Environment.OSVersion.Version.Build;
                // A missing UBR value becomes 0. A value stored in an unexpected type makes
                // Convert throw and ends up in the catch block.
                var ubr = Convert.ToInt32(key.GetValue("UBR") ?? 0);
                // Example: build 22631 with UBR 4037 gives "22631.4037"; without a UBR it is just
                // "22631".
                var osBuild = ubr > 0 ? $"{buildNumber}.{ubr}" : buildNumber.ToString();
                // Any build from 22000 upward is labeled Windows 11, and everything below is
                // labeled Windows 10.
                var edition = buildNumber >= 22000 ? "Windows 11" : "Windows 10";
                var editionId = key.GetValue("EditionID") as string;
                if (string.IsNullOrWhiteSpace(editionId))
                {
                    editionId = "Unknown";
                }
                // DisplayVersion is preferred, ReleaseId is the fallback, and "Unknown" is used
                // when both are blank.
                var releaseId = key.GetValue("DisplayVersion") as string;
                if (string.IsNullOrWhiteSpace(releaseId))
                {
                    releaseId = key.GetValue("ReleaseId") as string;
                }
                if (string.IsNullOrWhiteSpace(releaseId))
                {
                    releaseId = "Unknown";
                }

                logger.LogInformation("OS: {family} {editionId} {marketingVersion} (OS build {osBuild})", edition, editionId, releaseId, osBuild);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get Windows version");
            }
        }

        private void LogSmbiosInfo()
        {
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS", false)
                    ?? throw new InvalidOperationException(@"Registry key 'HARDWARE\DESCRIPTION\System\BIOS' not found.");

                // Missing values are logged as empty strings inside the quotes, not as an error.
                var manufacturer = key.GetValue("SystemManufacturer") as string ?? "";
                var product = key.GetValue("SystemProductName") as string ?? "";

                logger.LogInformation("SMBIOS: SystemManufacturer='{systemManufacturer}', SystemProductName='{systemProductName}'", manufacturer, product);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get SMBIOS information");
            }
        }

        private void LogCpuModel()
        {
            try
            {
                // Only the first processor's key is read. The model name and clock speed are taken
                // from it for the whole machine.
                using var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", false)
                    ?? throw new InvalidOperationException(@"Registry key 'HARDWARE\DESCRIPTION\System\CentralProcessor\0' not found.");

                var cpuModel = key.GetValue("ProcessorNameString") as string;
                cpuModel = !string.IsNullOrWhiteSpace(cpuModel) ? cpuModel.Trim() : "Unknown";

                // Example: a "~MHz" value of 3600 becomes "3.60 GHz". A missing value or 0 gives
                // "Unknown".
                var mhz = Convert.ToInt32(key.GetValue("~MHz") ?? 0);
                var baseGHzText = mhz > 0 ? (mhz / 1000.0).ToString("0.00", CultureInfo.InvariantCulture) + " GHz" : "Unknown";

                // This is the number of logical processors the runtime reports for this process,
                // not a value from the registry key.
                var logical = Environment.ProcessorCount;

                logger.LogInformation("CPU: {cpuModel} ({baseGHzText}), LogicalProcessors={logical}", cpuModel, baseGHzText, logical);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get CPU information");
            }
        }

        private void LogRamInfo()
        {
            try
            {
                // The installed amount is reported in kilobytes. A false return is turned into an
                // exception carrying the last Win32 error.
                if (!PInvoke.GetPhysicallyInstalledSystemMemory(out var totalMemoryInKilobytes))
                {
                    throw new WinApiException(nameof(PInvoke.GetPhysicallyInstalledSystemMemory) + "()", new Win32Exception());
                }

                var memoryStatus = new MEMORYSTATUSEX
                {
                    dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX))
                };
                if (!PInvoke.GlobalMemoryStatusEx(ref memoryStatus))
                {
                    throw new WinApiException(nameof(PInvoke.GlobalMemoryStatusEx) + "()", new Win32Exception());
                }

                // Kilobytes to gigabytes, one decimal place. Example: 16777216 KB gives 16.0.
                var installedGB = Math.Round(totalMemoryInKilobytes / 1024.0 / 1024.0, 1, MidpointRounding.AwayFromZero);
                // ullTotalPhys is in bytes and is usually below the installed amount. Example:
                // 17045651456 bytes is 15.875, which rounds away from zero to 15.9.
                var usableGB = Math.Round(memoryStatus.ullTotalPhys / 1024.0 / 1024.0 / 1024.0, 1, MidpointRounding.AwayFromZero);
                var installed = installedGB.ToString("0.0", CultureInfo.InvariantCulture) + " GB";
                var usable = usableGB.ToString("0.0", CultureInfo.InvariantCulture) + " GB";

                logger.LogInformation("RAM: {installed} ({usable} usable)", installed, usable);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get RAM information");
            }
        }

        private void LogMonitorInfo()
        {
            try
            {
                var monitorDescriptions = new List<string>();
                foreach (var monitor in VirtualScreen.GetMonitors())
                {
                    var area = monitor.GetRectangle();
                    // Example: a scale factor of 1.25 is logged as 125.
                    var scalePercent = (int)Math.Round(monitor.GetScaleFactor() * 100.0);
                    // The doubled braces are literal braces in the interpolated string. Example
                    // output: "(0,0)[1920x1080]{100%}".
                    monitorDescriptions.Add($"({area.X},{area.Y})[{area.Width}x{area.Height}]{{{scalePercent}%}}");
                }
                logger.LogInformation("Monitors: {monitors}", string.Join(", ", monitorDescriptions));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get monitor information");
            }
        }

        private void LogUtcOffset()
        {
            // Local time UTC offset
            var offset = DateTimeOffset.Now.Offset;
            // Duration drops the sign, so it is added back by hand; the escaped colon is required
            // in a TimeSpan format. Example: an offset of -5:30 gives "-05:30".
            var formatted = (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString("hh\\:mm");
            logger.LogInformation("Local time UTC offset: {UtcOffset}", formatted);
        }
    }
}
