using System;

namespace VelreTix
{
    /// <summary>
    /// Consumers read IsPro and subscribe to IsProChanged to react when the license changes at
    /// runtime.
    /// </summary>
    public interface ILicenseStatusProvider
    {
        /// <summary>
        /// Indicates whether the application currently has a PRO license.
        /// </summary>
        bool IsPro { get; }

        /// <summary>
        /// Occurs after <see cref="IsPro"/> flag is changed.
        /// </summary>
        event EventHandler IsProChanged;
    }

    /// <summary>
    /// Lets consecutive similar edits, such as repeated moves, collapse into one undo step. Only
    /// another IMergeableAction can be merged.
    /// </summary>
    public interface IMergeableAction : IUndoableAction
    {
        /// <summary>
        /// Tries to combine the properties of the specified action with the properties of this instance, avoiding the creation of a new action.
        /// </summary>
        /// <param name="action">The action to merge with this instance.</param>
        /// <returns>true if the action is merged into this instance and is no longer needed on its own; false if this instance cannot merge or does not want to merge with the action, in which case the action may be added to the action stack as a separate action.</returns>
        bool TryMerge(IMergeableAction action);
    }

    /// <summary>
    /// Exposes the current operation so other code can avoid starting a screenshot or recording
    /// while one is already running.
    /// </summary>
    public interface IOperationStateProvider
    {
        /// <summary>
        /// Currently holded operation type
        /// </summary>
        OperationType CurrentOperation { get; }

        /// <summary>
        /// Flag showing if the video recording is in progress or not
        /// </summary>
        bool IsRecording { get; }
    }

    /// <summary>
    /// Undo and Redo should be inverses so that repeated undo and redo leave the editor in the same
    /// state.
    /// </summary>
    public interface IUndoableAction
    {
        /// <summary>
        /// Reverts the changes made by the action.
        /// </summary>
        void Undo();

        /// <summary>
        /// Reapplies the changes after the action has been undone.
        /// </summary>
        void Redo();
    }
}
