/*
 * Declares shared contracts: the command-line actions, providers of operation and license status
 * with change events, trial-state storage, and undoable editor actions, some of which can merge.
 */
using System;
using System.Windows;

namespace Dalvator;

public enum CommandLineAction
{
    None,
    ShowSettingsWindow,
    SilentRun,
    MakeScreenshot,
    RecordVideo,
    UploadFile,
    Shutdown
}

public interface IOperationStateProvider
{
    OperationType CurrentOperation { get; }
    bool IsRecording { get; }

    event EventHandler CurrentOperationChanged;
}

public interface ILicenseStatusProvider
{
    bool IsPro { get; }

    string CurrentPlanId { get; }

    LicenseActivationType LicenseActivationType { get; }

    /// <summary>
    /// ProSettingsEnforcer listens to IsProChanged, and UserQuotaService refetches the quota on
    /// CurrentPlanIdChanged.
    /// </summary>
    event EventHandler IsProChanged;
    event EventHandler CurrentPlanIdChanged;
    event EventHandler LicenseActivationTypeChanged;
}

internal interface ITrialStateStore
{
    byte[] CryptoKey { get; }

    bool TryRead(out string rawValue);

    void Write(string rawValue);
}

public interface IUndoableAction
{
    VisualObjectVM VisualObject { get; }

    void Undo();

    void Redo();

    void RescaleCoordinates(double factor);
}

public interface IMergeableAction : IUndoableAction
{
    bool TryMerge(IMergeableAction action);
}
