/*
 * Parameterless subclass of SettingsWindowVM that builds every constructor argument inline. It
 * uses fresh Settings objects, stores with null paths, and null for many dependencies. The result
 * is a settings window view model that can be created with no arguments. Its Buy Pro data comes
 * from BuyProTabDesignVM, which reads a local JSON file.
 */
using System.Windows;

using VelreTix.AudioDevices;

using CameraCapture;

namespace VelreTix
{
    public class SettingsWindowDesignVM : SettingsWindowVM
    {
        /// <summary>
        /// No argument shares an instance with another: six separate SettingsManager objects, three
        /// LicenseManager objects and four AppInfoProvider objects are created, each over its own
        /// new Settings. Application.Current.Dispatcher is read here three times, and once more
        /// inside BuyProTabDesignVM, so a running WPF Application must exist before this
        /// constructor runs.
        /// </summary>
        public SettingsWindowDesignVM()
            : base(
                  new SettingsManager(
                      new Settings(),
                      new SettingsStorage(null!),
                      null!) ,
                  null!,
                  new AppInfoProvider(new Settings(), null!),
                  new LicenseManager(
                      new SettingsManager(
                          new Settings(),
                          new SettingsStorage(null!),
                          null!) ,
                      new AppInfoProvider(new Settings(), null!),
                      null!,
                      null!,
                      new NotificationService(null!),
                      null!,
                      null!),
                  new ScreenshotFileFormatsProvider(),
                  new JpegQualityLevelsProvider(
                      new LicenseManager(
                          new SettingsManager(
                              new Settings(),
                              new SettingsStorage(null!),
                              null!) ,
                          new AppInfoProvider(new Settings(), null!),
                          null!,
                          null!,
                          new NotificationService(null!),
                          null!,
                          null!)),
                  new VideoQualityLevelsProvider(
                      new LicenseManager(
                          new SettingsManager(
                              new Settings(),
                              new SettingsStorage(null!),
                              null!) ,
                          new AppInfoProvider(new Settings(), null!),
                          null!,
                          null!,
                          new NotificationService(null!),
                          null!,
                          null!)),
                  new SelectAudioDevicesVM(
                      new AudioDeviceEnumerator(null!) ,
                      new SettingsManager(
                          new Settings(),
                          new SettingsStorage(null!),
                          null!) ,
                      Application.Current.Dispatcher,
                      null!),
                  new SelectCameraDevicesVM(
                      new SettingsManager(
                          new Settings(),
                          new SettingsStorage(null!),
                          null!) ,
                      Application.Current.Dispatcher,
                      new CameraDeviceMonitor(
                          new MediaFoundationInitializer(),
                          null!),
                      null!),
                  new ClipboardService(Application.Current.Dispatcher),
                  new BuyProTabDesignVM())
        {
        }
    }
}
