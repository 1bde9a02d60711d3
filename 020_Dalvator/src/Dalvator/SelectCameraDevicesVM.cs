/*
 * Keeps the list of camera devices, the chosen device and an on/off switch in sync with the
 * persisted Settings. The list is reloaded at construction and whenever CameraDeviceMonitor
 * reports a change, with that reload marshalled to the dispatcher. After each reload the saved
 * device is picked if it is present, otherwise the first device is picked. SelectedCameraDevice is
 * set under a suppress flag so this automatic choice does not overwrite the saved one. A user
 * selection is written to settings and becomes ActualCameraDeviceId, while the off state is
 * toggled by a command and persisted on change. EffectiveCameraDeviceId combines the two and is
 * null when the camera is off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

using CameraCapture;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Dalvator;
using Dalvator.Properties;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Common;

#nullable enable
namespace Dalvator;

public partial class SelectCameraDevicesVM : LocalizableObservableObject
{
   private readonly ILogger logger;
   private readonly SettingsManager settingsManager;
   private readonly Settings settings;
   private readonly Dispatcher dispatcher;
   private readonly CameraDeviceMonitor cameraDeviceMonitor;
   /// <summary>
   /// True only while RestoreSelectedCameraDevice assigns SelectedCameraDevice. A fallback to the
   /// first device, for example while the saved camera is unplugged, is therefore not persisted,
   /// and the saved choice returns when that device reappears.
   /// </summary>
   private bool suppressSettingsWrite;

   public SelectCameraDevicesVM(
      SettingsManager settingsManager, Dispatcher dispatcher,
      CameraDeviceMonitor cameraDeviceMonitor, ILogger<SelectCameraDevicesVM>? logger)
   {
      this.logger = (ILogger?)logger ?? NullLogger.Instance;
      this.settingsManager = settingsManager;
      settings = settingsManager.Settings;
      this.dispatcher = dispatcher;
      this.cameraDeviceMonitor = cameraDeviceMonitor;

      cameraDeviceMonitor.DevicesChanged += DevicesChangedEventHandler;

      // Must run before the off default below, which depends on ActualCameraDeviceId reflecting
      // the devices that were found.
      UpdateCameraDevices();

      // On first run the camera starts off only if no device was found.
      if (settings.IsCaptureCameraDeviceOff == null)
      {
         settings.IsCaptureCameraDeviceOff = ActualCameraDeviceId == null;
      }
      settingsManager.SaveSettings();
      // Assigns the backing field, so neither OnIsCameraDeviceOffChanged nor change notifications
      // run during construction.
      isCameraDeviceOff = settings.IsCaptureCameraDeviceOff.Value;
   }

   public ObservableCollection<CameraDeviceDescription> CameraDevices { get; } = [];

   [ObservableProperty]
   public partial string? SelectedCameraDevice { get; set; }

   [ObservableProperty]
   [NotifyPropertyChangedFor(nameof(EffectiveCameraDeviceId))]
   [NotifyPropertyChangedFor(nameof(IsActualCameraDeviceWorking))]
   [NotifyCanExecuteChangedFor(nameof(ToggleCameraDeviceOffCommand))]
   public partial string? ActualCameraDeviceId { get; set; }

   public string? EffectiveCameraDeviceId => IsCameraDeviceOff ? null : ActualCameraDeviceId;
   
   [ObservableProperty]
   [NotifyPropertyChangedFor(nameof(EffectiveCameraDeviceId))]
   [NotifyCanExecuteChangedFor(nameof(ToggleCameraDeviceOffCommand))]
   private bool isCameraDeviceOff;

   [ObservableProperty]
   [NotifyPropertyChangedFor(nameof(IsActualCameraDeviceWorking))]
   [NotifyPropertyChangedFor(nameof(CameraProblemToolTip))]
   public partial string? CameraDeviceErrorMessage { get; set; }

   /// <summary>
   /// Requires both a resolved device and no error message.
   /// </summary>
   public bool IsActualCameraDeviceWorking =>
      ActualCameraDeviceId != null && CameraDeviceErrorMessage == null;

   /// <summary>
   /// Falls back to the no-cameras text when there is no error message.
   /// </summary>
   public string CameraProblemToolTip =>
      CameraDeviceErrorMessage ?? Resources.VideoRecording_NoCamerasToolTip;

   [RelayCommand(CanExecute = nameof(CanExecuteToggleCameraDeviceOff))]
   private void ToggleCameraDeviceOff()
   {
      IsCameraDeviceOff = !IsCameraDeviceOff;
   }

   private bool CanExecuteToggleCameraDeviceOff()
   {
      // Turning the camera off is always allowed, but turning it back on requires a device to use.
      return !IsCameraDeviceOff || ActualCameraDeviceId != null;
   }

   [AnyThread]
   private void DevicesChangedEventHandler(object? sender, EventArgs e)
   {
      logger.LogInformation("Change detected in camera devices");
      // Invoke runs the reload on the dispatcher thread, so changes to the bound collection and
      // property notifications happen there.
      dispatcher.Invoke(UpdateCameraDevices);
   }

   private void UpdateCameraDevices()
   {
      FillCameraDeviceCollection(CameraDevices);
      RestoreSelectedCameraDevice();
   }

   private void FillCameraDeviceCollection(ICollection<CameraDeviceDescription> collection)
   {
      List<CameraDeviceDescription> cameraDevices = [];
      try
      {
         // An enumeration failure is logged and leaves the list empty, so the collection is
         // cleared and the selection resolves to null.
         cameraDevices.AddRange(cameraDeviceMonitor.GetDevices());
      }
      catch (Exception ex)
      {
         logger.LogError(ex, "Failed to enumerate camera devices");
      }

      // Clears and refills instead of diffing, so bound views briefly see an empty list.
      collection.Clear();
      foreach (var device in cameraDevices)
      {
         collection.Add(device);
      }
   }

   /// <summary>
   /// Returns the effective camera device ID, which is either the one persisted in settings, or the first available one.
   /// </summary>
   private string? ResolveCameraDevice()
   {
      if (CameraDevices.Count == 0) return null;
      // Matches by Id. A null or missing saved id falls through to the first device.
      if (CameraDevices.Any(x => x.Id == settings.CaptureCameraDeviceId))
      {
         return settings.CaptureCameraDeviceId;
      }
      return CameraDevices[0].Id;
   }

   /// <summary>
   /// Restores the previously selected camera device based on the settings file, or falls back to the first available one.
   /// </summary>
   private void RestoreSelectedCameraDevice()
   {
      string? actualCameraDeviceId = ResolveCameraDevice();

      // Do not attempt to save the (potentially unchanged) SelectedCameraDevice and update settings
      suppressSettingsWrite = true;
      try
      {
         SelectedCameraDevice = actualCameraDeviceId;
      }
      finally
      {
         suppressSettingsWrite = false;
      }
      // Set after the selection. It becomes null when no devices exist, but IsCameraDeviceOff is
      // left unchanged.
      ActualCameraDeviceId = actualCameraDeviceId;
   }

   partial void OnSelectedCameraDeviceChanged(string? value)
   {
      // A null value, as when the list empties, and a value equal to the saved id are both
      // skipped, as is the programmatic restore.
      if (value != null && settings.CaptureCameraDeviceId != value && !suppressSettingsWrite)
      {
         settings.CaptureCameraDeviceId = value;
         settingsManager.SaveSettings();
         // A user's pick takes effect immediately without waiting for a device reload.
         ActualCameraDeviceId = value;
      }
   }

   partial void OnIsCameraDeviceOffChanged(bool value)
   {
      // Skips the save when settings already hold this value.
      if (settings.IsCaptureCameraDeviceOff != value)
      {
         settings.IsCaptureCameraDeviceOff = value;
         settingsManager.SaveSettings();
      }
   }
}
