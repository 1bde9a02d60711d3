using CameraCapture;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using VelreTix.Properties;

namespace VelreTix;

/// <summary>
/// ViewModel for managing camera device selection in the settings interface.
/// </summary>
/// <remarks>
/// This ViewModel provides a collection of available camera devices and manages the selected device state.
/// It automatically handles device enumeration and provides comprehensive logging for diagnostic purposes.
/// The "NoCamera" option is always available to allow users to disable camera functionality when needed.
/// </remarks>
[ExcludeFromCodeCoverage(Justification = "ViewModel class responsible for Settings UI functionality which is not testable in a unit test environment")]
public partial class SelectCameraDevicesVM : ObservableObject
{
    /// <summary>
    /// Never assigned to after construction, so no event handler or dispatcher callback can observe
    /// a missing logger.
    /// </summary>
    private readonly ILogger logger;
    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly Dispatcher dispatcher;
    private readonly CameraDeviceMonitor cameraDeviceMonitor;

    /// <summary>
    /// Gets the collection of available camera devices.
    /// </summary>
    /// <remarks>
    /// The collection is automatically populated with the available camera devices when the ViewModel is initialized.
    /// Devices are represented as <see cref="CameraDeviceDescription"/> objects.
    /// The collection is updated automatically when camera devices are connected or disconnected.
    /// </remarks>
    public ObservableCollection<CameraDeviceDescription> CameraDevices { get; } = [];
    /// <summary>
    /// Guards CameraDevices while it is cleared, refilled and the selection recomputed, so a second
    /// refresh cannot interleave with the first.
    /// </summary>
    private readonly object cameraDevicesLockObject = new();

    /// <summary>
    /// Gets or sets the identifier of the currently selected camera device.
    /// </summary>
    /// <remarks>
    /// This property represents the unique identifier of the camera device selected by the user.
    /// The value can be a camera device ID, or the special value "NoCamera" to indicate that no camera should be used.
    /// </remarks>
    [ObservableProperty]
    private string selectedCameraDevice;
    /// <summary>
    /// True only while SetSelectedCameraDevice assigns the property; OnSelectedCameraDeviceChanged
    /// reads it to tell programmatic changes from user choices.
    /// </summary>
    private bool selectedCameraDeviceChangingProgrammatically = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="SelectCameraDevicesVM"/> class.
    /// </summary>
    /// <param name="settingsManager">The settings manager to handle device configurations.</param>
    /// <param name="dispatcher">The dispatcher for UI thread operations.</param>
    /// <param name="cameraDeviceMonitor">The camera device monitor to enumerate available devices.</param>
    /// <param name="logger">The logger for diagnostic information.</param>
    public SelectCameraDevicesVM(
        SettingsManager settingsManager,
        Dispatcher dispatcher,
        CameraDeviceMonitor cameraDeviceMonitor,
        ILogger<SelectCameraDevicesVM>? logger)
    {
        // A null logger falls back to NullLogger so logging calls never need a null check.
        this.logger = (ILogger?)logger ?? NullLogger.Instance;
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.dispatcher = dispatcher;
        this.cameraDeviceMonitor = cameraDeviceMonitor;

        // Subscribes before the first fill so a device change during startup still causes a
        // refresh.
        cameraDeviceMonitor.DevicesChanged += DevicesChangedEventHandler;
        UpdateCameraDevices();
    }

    /// <summary>
    /// Handles the devices changed event from the camera device monitor.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    /// <remarks>
    /// This method is called when camera devices are connected or disconnected.
    /// It updates the available devices collection to reflect the current state.
    /// </remarks>
    private void DevicesChangedEventHandler(object? sender, EventArgs e)
    {
        logger.LogInformation("Change detected in camera devices");
        UpdateCameraDevices();
    }

    /// <summary>
    /// Updates the collection of available camera devices.
    /// </summary>
    /// <remarks>
    /// This method fetches device info from the camera device monitor and updates the ViewModel.
    /// Thread safety is ensured using a lock object and dispatcher for UI operations.
    /// </remarks>
    private void UpdateCameraDevices()
    {
        // DevicesChanged may be raised off the UI thread, and an ObservableCollection bound to the
        // UI must be changed on the dispatcher thread, so the call is re-run there synchronously.
        if (!dispatcher.CheckAccess())
        {
            dispatcher.Invoke(UpdateCameraDevices);
            return;
        }

        lock (cameraDevicesLockObject)
        {
            FillCameraDeviceCollection(CameraDevices);
            // The selection is recomputed after every refill because the previously selected
            // device may have disappeared from the list.
            SetSelectedCameraDevice(SelectCameraDevice());
        }
    }

    /// <summary>
    /// Fills the specified collection with available camera device descriptions.
    /// </summary>
    /// <param name="collection">The collection to fill with camera device descriptions.</param>
    /// <remarks>
    /// This method clears the existing collection and populates it with information about all available camera devices,
    /// including the "NoCamera" option. Error handling is implemented for device enumeration failures.
    /// </remarks>
    private void FillCameraDeviceCollection(ICollection<CameraDeviceDescription> collection)
    {
        // "NoCamera" is always inserted first, so index 0 is never a real device;
        // SelectCameraDevice relies on this ordering.
        List<CameraDeviceDescription> foundDevices = [new CameraDeviceDescription("NoCamera", Resources.Camera_NoCamera)];
        try
        {
            // If enumeration throws, the list keeps only "NoCamera" and the selection falls back
            // to it instead of the error reaching the event source.
            foundDevices.AddRange(cameraDeviceMonitor.GetDevices());
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to enumerate camera devices");
        }

        // The collection is cleared only after enumeration finishes, so a failing or slow device
        // query never leaves the UI list empty midway.
        collection.Clear();
        foreach (var device in foundDevices)
            collection.Add(device);
    }

    /// <summary>
    /// Automatically selects a camera device based on saved settings or available devices.
    /// </summary>
    /// <returns>The camera device identifier that should be selected.</returns>
    /// <remarks>
    /// This method determines the appropriate camera device to select by first checking the saved settings.
    /// If no camera or no matching device is found, it defaults to the first available camera device.
    /// If no camera hardware is available, it returns "NoCamera" to indicate camera functionality should be disabled.
    /// This selection occurs when camera devices are updated and ensures a valid device is always selected.
    /// </remarks>
    private string SelectCameraDevice()
    {
        // Special case with one device only indicates no camera hardware was found
        if (CameraDevices.Count < 2)
            return "NoCamera";
        // If the device saved in settings is in the list, it should be selected
        else if (CameraDevices.Any(x => x.Id == settings.CaptureCameraDeviceId))
            return settings.CaptureCameraDeviceId;
        // Automatically select the first camera device if the saved one is missing
        else
            return CameraDevices[1].Id;
    }

    /// <summary>
    /// Sets the selected camera device without triggering auto-save functionality.
    /// </summary>
    /// <param name="value">The camera device identifier to set as selected.</param>
    /// <remarks>
    /// This method temporarily sets a flag to prevent auto-save from triggering during programmatic changes.
    /// This is used when the selection is changed by the application rather than user action.
    /// </remarks>
    private void SetSelectedCameraDevice(string value)
    {
        // The flag is reset in finally so an exception from a change handler cannot leave
        // auto-save permanently suppressed.
        selectedCameraDeviceChangingProgrammatically = true;
        try
        {
            SelectedCameraDevice = value;
        }
        finally
        {
            selectedCameraDeviceChangingProgrammatically = false;
        }
    }

    partial void OnSelectedCameraDeviceChanged(string value)
    {
        // Saves only for user-made changes to a non-null, different id; this also ignores the null
        // that a bound ComboBox can push while its items are being replaced.
        if (!selectedCameraDeviceChangingProgrammatically && value != null && settings.CaptureCameraDeviceId != value)
        {
            settings.CaptureCameraDeviceId = value;
            settingsManager.SaveSettings();
        }
    }
}
