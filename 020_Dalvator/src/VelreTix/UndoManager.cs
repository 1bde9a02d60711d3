/*
 * Keeps the undo and redo history as two stacks and exposes Undo and Redo commands, generated by
 * the toolkit's RelayCommand attribute, whose availability follows the stack counts.
 * RegisterAction takes in new actions. It may merge them into the top action, it clears the redo
 * stack, and it announces added objects. Registration is suppressed while an action is undone or
 * redone, so changes that the action itself makes are not recorded as new history.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;

namespace VelreTix
{
    public partial class UndoManager : ObservableObject
    {
        private readonly ILogger logger;

        private readonly Stack<IUndoableAction> undo = new Stack<IUndoableAction>();
        private readonly Stack<IUndoableAction> redo = new Stack<IUndoableAction>();
        /// <summary>
        /// This is a depth counter, so nested RunWithoutTracking calls unwind correctly. While it
        /// is above zero, RegisterAction ignores every action.
        /// </summary>
        private int suppressionLevel;

        public event EventHandler<ObjectAddedEventArgs> ObjectAdded;

        public UndoManager(ILogger<UndoManager> logger = null)
        {
            this.logger = logger ?? NullLogger<UndoManager>.Instance;
        }

        [RelayCommand(CanExecute = nameof(CanUndo))]
        private void Undo()
        {
            if (undo.Count == 0)
                return;

            RunWithoutTracking(() =>
            {
                var action = undo.Pop();
                logger.LogInformation("Undo editor action: {action}", action);
                action.Undo();
                // The action moves to the other stack, so repeating Undo and then Redo walks the
                // same entries back and forth.
                redo.Push(action);
            });
            RaiseCanExecuteChanged();
        }

        private bool CanUndo() => undo.Count > 0;

        [RelayCommand(CanExecute = nameof(CanRedo))]
        private void Redo()
        {
            if (redo.Count == 0)
                return;

            RunWithoutTracking(() =>
            {
                var action = redo.Pop();
                logger.LogInformation("Redo editor action: {action}", action);
                action.Redo();
                undo.Push(action);
            });
            RaiseCanExecuteChanged();
        }

        private bool CanRedo() => redo.Count > 0;

        public void RegisterAction(IUndoableAction action)
        {
            if (suppressionLevel > 0)
                return;

            // Merging needs both the new action and the current top of the undo stack to be
            // mergeable, and the top action decides. On success the new action is dropped, and
            // nothing is logged or announced.
            if(action is IMergeableAction newMergeableAction && undo.Count > 0 && undo.Peek() is IMergeableAction lastMergeableAction)
            {
                // If we can merge, then don't add new action to undo stack.
                if(lastMergeableAction.TryMerge(newMergeableAction))
                {
                    return;
                }
            }

            logger.LogInformation("Editor action: {action}", action);
            undo.Push(action);
            // Any new action that is not merged discards the redo history.
            redo.Clear();

            RaiseCanExecuteChanged();

            // Notify about special events.
            if(action is AddObjectAction addObjectAction)
            {
                ObjectAdded?.Invoke(this, new ObjectAddedEventArgs(addObjectAction.VisualObject));
            }
        }

        private void RunWithoutTracking(Action action)
        {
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

        private void RaiseCanExecuteChanged()
        {
            UndoCommand.NotifyCanExecuteChanged();
            RedoCommand.NotifyCanExecuteChanged();
        }
    }

    public class ObjectAddedEventArgs : EventArgs
    {
        public VisualObjectVM VisualObject { get; }

        public ObjectAddedEventArgs(VisualObjectVM visualObject)
        {
            VisualObject = visualObject;
        }
    }
}
