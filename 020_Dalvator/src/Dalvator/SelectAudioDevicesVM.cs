/*
 * Lists the active capture and render audio devices for selection, saves the user's choice and
 * mute state to Settings through SettingsManager, and tracks which device is actually used.
 * Enumerated devices fill two observable collections, each starting with a "Default" entry when a
 * default device exists. RestoreSelectedDevices then maps the saved ids onto those lists, and
 * UpdateActualDevice asks AudioDeviceResolver which device the saved id resolves to. Device-change
 * events can come from any thread and are passed to the UI dispatcher before the lists are
 * rebuilt. A failure reported for the current resolved device is shown until the resolved device
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AudioDevices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Properties;
using Microsoft.Extensions.Logging;

namespace Dalvator;

public partial class SelectAudioDevicesVM : LocalizableObservableObject
{
    private readonly AudioDeviceEnumerator audioDeviceEnumerator;
    private readonly SettingsManager settingsManager;
    private readonly Settings settings;
    private readonly AudioDeviceResolver audioDeviceResolver;
    private readonly System.Windows.Threading.Dispatcher dispatcher;
    private readonly ILogger logger;

    // ReSharper disable once CollectionNeverQueried.Global - Used in XAML bindings
    public ObservableCollection<AudioDeviceInfo> InputAudioDevices { get; } = [];

    // ReSharper disable once CollectionNeverQueried.Global - Used in XAML bindings
    public ObservableCollection<AudioDeviceInfo> OutputAudioDevices { get; } = [];

    /// <summary>
    /// True only while RestoreSelectedDevices assigns the selections, so the change handlers don't
    /// save or re-resolve. Without it, falling back to "Default" for a missing device would
    /// overwrite the saved id.
    /// </summary>
    private bool suppressSettingsWrite;

    [ObservableProperty]
    private string? selectedInputAudioDevice;

    partial void OnSelectedInputAudioDeviceChanged(string? value)
    {
        // Skips null values, unchanged values and programmatic restores. A real user change is
        // saved first, and then the actual input device is resolved again from the new setting.
        if (value != null && settings.CaptureInputAudioDeviceId != value && !suppressSettingsWrite)
        {
            settings.CaptureInputAudioDeviceId = value;
            settingsManager.SaveSettings();
            UpdateActualDevice(AudioDataFlow.Capture);
        }
    }

    [ObservableProperty]
    private string? selectedOutputAudioDevice;

    partial void OnSelectedOutputAudioDeviceChanged(string? value)
    {
        if (value != null && settings.CaptureOutputAudioDeviceId != value && !suppressSettingsWrite)
        {
            settings.CaptureOutputAudioDeviceId = value;
            settingsManager.SaveSettings();
            UpdateActualDevice(AudioDataFlow.Render);
        }
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsActualInputAudioDeviceWorking))]
    [NotifyCanExecuteChangedFor(nameof(ToggleInputAudioDeviceMutedCommand))]
    private string? actualInputAudioDeviceId;

    /// <summary>
    /// A device counts as working when one has resolved and no failure has been reported for it
    /// since it became the actual device.
    /// </summary>
    public bool IsActualInputAudioDeviceWorking => 
        ActualInputAudioDeviceId != null && InputAudioDeviceErrorMessage == null;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsActualOutputAudioDeviceWorking))]
    [NotifyCanExecuteChangedFor(nameof(ToggleOutputAudioDeviceMutedCommand))]
    private string? actualOutputAudioDeviceId;

    public bool IsActualOutputAudioDeviceWorking => 
        ActualOutputAudioDeviceId != null && OutputAudioDeviceErrorMessage == null;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsActualInputAudioDeviceWorking))]
    [NotifyPropertyChangedFor(nameof(InputAudioProblemToolTip))]
    private string? inputAudioDeviceErrorMessage;

    /// <summary>
    /// When no error is recorded, the problem shown is that no device exists, so the tooltip falls
    /// back to the no-microphones text.
    /// </summary>
    public string InputAudioProblemToolTip => 
        InputAudioDeviceErrorMessage ?? Resources.VideoRecording_NoMicrophonesToolTip;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsActualOutputAudioDeviceWorking))]
    [NotifyPropertyChangedFor(nameof(OutputAudioProblemToolTip))]
    private string? outputAudioDeviceErrorMessage;

    public string OutputAudioProblemToolTip => 
        OutputAudioDeviceErrorMessage ?? Resources.VideoRecording_NoSystemSoundSourcesToolTip;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ToggleInputAudioDeviceMutedCommand))]
    private bool isInputAudioDeviceMuted;

    /// <summary>
    /// Saves only when the value really differs, so setting the same value again does not write
    /// settings.
    /// </summary>
    partial void OnIsInputAudioDeviceMutedChanged(bool value)
    {
        if (settings.IsCaptureInputAudioDeviceMuted != value)
        {
            settings.IsCaptureInputAudioDeviceMuted = value;
            settingsManager.SaveSettings();
        }
    }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ToggleOutputAudioDeviceMutedCommand))]
    private bool isOutputAudioDeviceMuted;

    partial void OnIsOutputAudioDeviceMutedChanged(bool value)
    {
        if (settings.IsCaptureOutputAudioDeviceMuted != value)
        {
            settings.IsCaptureOutputAudioDeviceMuted = value;
            settingsManager.SaveSettings();
        }
    }

    public SelectAudioDevicesVM(AudioDeviceEnumerator audioDeviceEnumerator, SettingsManager settingsManager,
        AudioDeviceResolver audioDeviceResolver, System.Windows.Threading.Dispatcher dispatcher,
        ILogger<SelectAudioDevicesVM> logger)
    {
        this.audioDeviceEnumerator = audioDeviceEnumerator;
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.audioDeviceResolver = audioDeviceResolver;
        this.dispatcher = dispatcher;
        this.logger = logger;

        audioDeviceEnumerator.DevicesChanged += DevicesChangedEventHandler;

        UpdateAudioDevices();

        // Null means no mute state was stored yet. It then defaults to muted when no device
        // resolved, so with no capture device at first launch the input starts muted.
        if (settings.IsCaptureInputAudioDeviceMuted == null)
        {
            settings.IsCaptureInputAudioDeviceMuted = ActualInputAudioDeviceId == null;
        }
        if (settings.IsCaptureOutputAudioDeviceMuted == null)
        {
            settings.IsCaptureOutputAudioDeviceMuted = ActualOutputAudioDeviceId == null;
        }
        // Saves once, whether or not either default was filled in.
        settingsManager.SaveSettings();

        // Initialize without saving settings
        isInputAudioDeviceMuted = settings.IsCaptureInputAudioDeviceMuted.Value;
        isOutputAudioDeviceMuted = settings.IsCaptureOutputAudioDeviceMuted.Value;
    }

    [RelayCommand(CanExecute = nameof(CanExecuteToggleInputAudioDeviceMuted))]
    private void ToggleInputAudioDeviceMuted()
    {
        IsInputAudioDeviceMuted = !IsInputAudioDeviceMuted;
    }
        
    private bool CanExecuteToggleInputAudioDeviceMuted()
    {
        // Muting is allowed at any time, but unmuting needs a resolved device. With
        // ActualInputAudioDeviceId null and the input muted, this returns false and the toggle is
        // disabled.
        return !IsInputAudioDeviceMuted || ActualInputAudioDeviceId != null;
    }

    [RelayCommand(CanExecute = nameof(CanExecuteToggleOutputAudioDeviceMuted))]
    private void ToggleOutputAudioDeviceMuted()
    {
        IsOutputAudioDeviceMuted = !IsOutputAudioDeviceMuted;
    }
        
    private bool CanExecuteToggleOutputAudioDeviceMuted()
    {
        return !IsOutputAudioDeviceMuted || ActualOutputAudioDeviceId != null;
    }

    [UIThread]
    public void ReportAudioDeviceFailure(AudioDataFlow dataFlow, string deviceId, string errorMessage)
    {
        // A report for a device that is no longer the actual one is ignored, so a late error from
        // a replaced device can't mark the current one as failing.
        if (dataFlow == AudioDataFlow.Capture)
        {
            if (deviceId == ActualInputAudioDeviceId)
            {
                InputAudioDeviceErrorMessage = errorMessage;
            }
        }
        else
        {
            if (deviceId == ActualOutputAudioDeviceId)
            {
                OutputAudioDeviceErrorMessage = errorMessage;
            }
        }
    }

    [AnyThread]
    private void DevicesChangedEventHandler(object? sender, EventArgs e)
    {
        logger.LogInformation("Change detected in audio devices");

        // Invoke runs the rebuild on the dispatcher's thread and blocks the caller until it
        // finishes, because the collections and properties are bound to the UI.
        dispatcher.Invoke(UpdateAudioDevices);
    }

    [UIThread]
    protected override void OnLanguageChanged()
    {
        // Only the "Default" entries carry localized text; the other names are device friendly
        // names and are left unchanged.
        RelocalizeAudioDevices(InputAudioDevices);
        RelocalizeAudioDevices(OutputAudioDevices);

        // Reapplies the saved selections after items were replaced in the lists those selections
        // point into.
        RestoreSelectedDevices();
    }

    /// <summary>
    /// Order matters: the lists are filled first so RestoreSelectedDevices can check membership,
    /// and resolution follows from settings, which the restore leaves unchanged.
    /// </summary>
    private void UpdateAudioDevices()
    {
        FillAudioDeviceCollection(InputAudioDevices, AudioDataFlow.Capture);
        FillAudioDeviceCollection(OutputAudioDevices, AudioDataFlow.Render);

        RestoreSelectedDevices();

        UpdateActualDevice(AudioDataFlow.Capture);
        UpdateActualDevice(AudioDataFlow.Render);
    }

    private void RestoreSelectedDevices()
    {
        suppressSettingsWrite = true;
        try
        {
            // Falls back to the "Default" entry when the saved id is not among the active devices.
            // An unplugged device therefore shows as Default while settings keep its id, and it is
            // selected again when it reappears.
            SelectedInputAudioDevice = InputAudioDevices
                .Any(x => x.Id == settings.CaptureInputAudioDeviceId) ? 
                settings.CaptureInputAudioDeviceId : "Default";
            SelectedOutputAudioDevice = OutputAudioDevices
                .Any(x => x.Id == settings.CaptureOutputAudioDeviceId) ? 
                settings.CaptureOutputAudioDeviceId : "Default";
        }
        finally
        {
            suppressSettingsWrite = false;
        }
    }

    private void UpdateActualDevice(AudioDataFlow dataFlow)
    {
        if (dataFlow == AudioDataFlow.Capture)
        {
            // Resolution starts from the saved id rather than from the displayed selection.
            var newActualInputDeviceId = audioDeviceResolver.Resolve(settings.CaptureInputAudioDeviceId,
                AudioDataFlow.Capture);
            // The error is cleared only when the resolved device changes, so a reported failure
            // stays visible when re-resolution lands on the same device.
            if (newActualInputDeviceId != ActualInputAudioDeviceId)
            {
                InputAudioDeviceErrorMessage = null;
            }
            ActualInputAudioDeviceId = newActualInputDeviceId;
        }
        else
        {
            var newActualOutputDeviceId = audioDeviceResolver.Resolve(settings.CaptureOutputAudioDeviceId,
                AudioDataFlow.Render);
            if (newActualOutputDeviceId != ActualOutputAudioDeviceId)
            {
                OutputAudioDeviceErrorMessage = null;
            }
            ActualOutputAudioDeviceId = newActualOutputDeviceId;
        }
    }

    private void FillAudioDeviceCollection(ICollection<AudioDeviceInfo> collection, AudioDataFlow dataFlow)
    {
        // Builds a temporary list so the bound collection is cleared and refilled only after
        // enumeration ends. This keeps the default entry even if enumeration throws.
        var items = new List<AudioDeviceInfo>();
            
        AddDefaultDeviceItem(items, dataFlow);

        try
        {
            foreach (var audioDevice in audioDeviceEnumerator.EnumerateDevices(dataFlow,
                         AudioDeviceState.Active))
            {
                items.Add(new AudioDeviceInfo(audioDevice.Id, audioDevice.FriendlyName));
            }
        }
        catch (Exception ex)
        {
            // After a failure the list holds only the default entry, if there is one.
            logger.LogError(ex, "Failed to enumerate audio devices for {dataFlow}", dataFlow);
        }

        collection.Clear();
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }

    private void AddDefaultDeviceItem(ICollection<AudioDeviceInfo> collection, AudioDataFlow dataFlow)
    {
        var defaultDeviceRole = AudioDeviceResolver.GetDefaultDeviceRole(dataFlow);
        // With no default device there is no "Default" entry, so the list can end up empty.
        var defaultDevice = audioDeviceEnumerator.GetDefaultDevice(dataFlow, defaultDeviceRole);

        if (defaultDevice == null)
        {
            return;
        }

        // The localized label goes into Name and the real friendly name into RealDeviceName, so
        // relocalizing can rebuild the entry without querying devices.
        collection.Add(new AudioDeviceInfo("Default",
            Resources.AudioDevice_Default, defaultDevice.FriendlyName));
    }

    private void RelocalizeAudioDevices(IList<AudioDeviceInfo> collection)
    {
        for (var i = 0; i < collection.Count; i++)
        {
            var device = collection[i];
            if (device.Id == "Default")
            {
                // Replaces the item instead of changing it, since AudioDeviceInfo has no setters.
                // Assigning by index lets the bound collection report a replacement.
                collection[i] = new AudioDeviceInfo(device.Id, Resources.AudioDevice_Default,
                    device.RealDeviceName);
            }
        }
    }
}

/// <summary>
/// Read-only list item. Id holds a device id or the "Default" marker, and this code sets
/// RealDeviceName only on the Default entry.
/// </summary>
public class AudioDeviceInfo
{
    public string Id { get; }
    public string Name { get; }
    public string? RealDeviceName { get; }

    public AudioDeviceInfo(string id, string name, string? realDeviceName = null)
    {
        Id = id;
        Name = name;
        RealDeviceName = realDeviceName;
    }
}
