/*
 * Keeps two history stacks of undoable editor actions and exposes Undo and Redo as relay commands
 * whose availability follows the stack sizes. RegisterAction records new actions, merges an action
 * into the top undo entry when that entry accepts it, and clears redo on a fresh entry. While an
 * action is being undone or redone, registrations are ignored, so state changes made by the action
 * itself don't enter history. ForgetObject and RescaleCoordinates edit the stored history when
 * objects are dropped permanently or an overlay's coordinates are rescaled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Dalvator;

/// <summary>
/// Raised only when an AddObjectAction is pushed as a new entry, not when it is merged or
/// suppressed.
/// </summary>
public class ObjectAddedEventArgs : EventArgs
{
    public VisualObjectVM VisualObject { get; }

    public ObjectAddedEventArgs(VisualObjectVM visualObject)
    {
        VisualObject = visualObject;
    }
}

/// <summary>
/// Raised after undo, redo and each registration that isn't suppressed. On a merge it carries the
/// incoming action, not the stack entry that absorbed it.
/// </summary>
public class ActionAppliedEventArgs : EventArgs
{
    public IUndoableAction Action { get; }

    public ActionAppliedEventArgs(IUndoableAction action)
    {
        Action = action;
    }
}

public partial class UndoManager : LocalizableObservableObject
{
    public event EventHandler<ObjectAddedEventArgs>?  ObjectAdded;
    public event EventHandler<ActionAppliedEventArgs>? ActionApplied;

    public UndoManager(ILogger<UndoManager>? logger = null)
    {
        // Falls back to a no-op logger, so the logging calls below never need a null check.
        this.logger = (ILogger?)logger ?? NullLogger.Instance;
    }

    [RelayCommand(CanExecute = nameof(CanUndo))]
    private void Undo()
    {
        if (undo.Count == 0)
            return;

        // Pop requires a non-empty list, which the Count check above guarantees.
        IUndoableAction action = Pop(undo);

        logger.LogInformation("Undo editor action: {action}", action);
        // Suppresses RegisterAction while the action runs, so the changes it makes are not
        // recorded as new history.
        RunWithoutTracking(action.Undo);

        redo.Add(action);
        // The command states are refreshed so bound Undo/Redo controls enable or disable with the
        // new stack sizes.
        RaiseCanExecuteChanged();

        ActionApplied?.Invoke(this, new ActionAppliedEventArgs(action));
    }

    private bool CanUndo() => undo.Count > 0;

    [RelayCommand(CanExecute = nameof(CanRedo))]
    private void Redo()
    {
        if (redo.Count == 0)
            return;

        IUndoableAction action = Pop(redo);

        logger.LogInformation("Redo editor action: {action}", action);
        RunWithoutTracking(action.Redo);

        undo.Add(action);
        RaiseCanExecuteChanged();

        ActionApplied?.Invoke(this, new ActionAppliedEventArgs(action));
    }

    private bool CanRedo() => redo.Count > 0;

    public void RegisterAction(IUndoableAction action)
    {
        if (suppressionLevel > 0)
            return;

        // Merging allows like moving the position of an object and then resizing it with no undo history between to be one undo action instead of two
        if (action is IMergeableAction mergeableAction &&
            undo.Count > 0 &&
            undo[undo.Count - 1] is IMergeableAction prevMergeableAction &&
            prevMergeableAction.TryMerge(mergeableAction))
        {
        }
        else
        {
            logger.LogInformation("Editor action: {action}", action);

            undo.Add(action);
            // A new entry starts a new branch of history, so actions that were undone can no
            // longer be redone.
            redo.Clear();

            RaiseCanExecuteChanged();

            if (action is AddObjectAction addObjectAction)
                ObjectAdded?.Invoke(this, new ObjectAddedEventArgs(addObjectAction.VisualObject));
        }

        ActionApplied?.Invoke(this, new ActionAppliedEventArgs(action));
    }
    
    public void ForgetObject(VisualObjectVM visualObject)
    {
        // Drops every history entry that refers to this object instance, in both directions, so no
        // later undo or redo can bring it back.
        undo.RemoveAll(action => ReferenceEquals(action.VisualObject, visualObject));
        redo.RemoveAll(action => ReferenceEquals(action.VisualObject, visualObject));

        RaiseCanExecuteChanged();
    }

    public void RescaleCoordinates(OverlayWindowVM overlayWindowVM, double factor)
    {
        // ToList fixes the set first, because it is walked twice: once for action states and once
        // for their objects.
        var actions = undo.Concat(redo).Where(x => ReferenceEquals(x.VisualObject.OverlayWindowVM, overlayWindowVM)).ToList();

        foreach (IUndoableAction action in actions)
            action.RescaleCoordinates(factor);

        // Objects still in the overlay's collection are rescaled by the overlay's own handler.
        // Objects present only in history, such as deleted ones, are rescaled here so they fit if
        // an undo restores them.
        foreach (VisualObjectVM visualObject in actions.Select(x => x.VisualObject).Distinct().Where(x => !overlayWindowVM.VisualObjects.Contains(x)))
            visualObject.RescaleCoordinates(factor);
    }

    public void Clear()
    {
        undo.Clear();
        redo.Clear();

        RaiseCanExecuteChanged();
    }

    private void RunWithoutTracking(Action action)
    {
        // A counter rather than a flag, so nested runs stay suppressed until the outermost run
        // ends. The finally block restores it even if the action throws.
        suppressionLevel++;
        try
        {
            action();
        }
        finally
        {
            suppressionLevel--;
        }
    }

    private static IUndoableAction Pop(List<IUndoableAction> history)
    {
        // The end of the list is the top of the stack.
        var action = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        return action;
    }
    
    private void RaiseCanExecuteChanged()
    {
        UndoCommand.NotifyCanExecuteChanged();
        RedoCommand.NotifyCanExecuteChanged();
    }

    private readonly ILogger                      logger;
    /// <summary>
    /// The most recent action sits at the end of each list.
    /// </summary>
    private readonly List<IUndoableAction>        undo    = new();
    private readonly List<IUndoableAction>        redo    = new();
    private          int                          suppressionLevel;
}
