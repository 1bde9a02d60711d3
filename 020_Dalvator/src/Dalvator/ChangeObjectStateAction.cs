/*
 * Records one object's state before and after a change and reapplies either one through a
 * caller-supplied delegate on undo or redo. When merging is enabled, a later action of the same
 * generic type, for the same object instance and with the same action kind, is folded in: the
 * first old state is kept and the latest new state is adopted. For example, 1→2 merged with 2→3
 * becomes 1→3. The optional rescale delegate lets both stored states follow a coordinate rescale.
 * Without it, the states stay unchanged.
 */
#nullable enable

using System;
using Common;

namespace Dalvator;

public class ChangeObjectStateAction<TVisualObject, TState> : IMergeableAction
    where TVisualObject : VisualObjectVM
{
    private readonly UndoActionKind  actionKind;
    private readonly TVisualObject   visualObject;
    private readonly Action<TVisualObject, TState> applyState;

    private readonly bool                              mergeEnabled;
    private readonly Func<TState, double, TState>?     rescaleState;
    
    public VisualObjectVM VisualObject => visualObject;
    
    /// <summary>
    /// Not readonly, because RescaleCoordinates and TryMerge replace these states after
    /// construction.
    /// </summary>
    private TState oldState;
    private TState newState;

    public ChangeObjectStateAction(
        UndoActionKind            actionKind,
        TVisualObject             visualObject,
        TState                    oldState,
        TState                    newState,
        Action<TVisualObject, TState> applyState,
        bool                      mergeEnabled  = false,
        Func<TState, double, TState>? rescaleState = null)
    {
        this.actionKind   = actionKind;
        this.visualObject = visualObject;
        this.oldState     = oldState;
        this.newState     = newState;
        this.applyState   = applyState;
        this.mergeEnabled = mergeEnabled;
        this.rescaleState = rescaleState;
    }

    public void Undo() => applyState(visualObject, oldState);
    public void Redo() => applyState(visualObject, newState);

    /// <summary>
    /// Both snapshots are rescaled by the same factor, so undo and redo land on coordinates
    /// consistent with the rescaled canvas.
    /// </summary>
    public void RescaleCoordinates(double factor)
    {
        if (rescaleState == null)
            return;

        oldState = rescaleState(oldState, factor);
        newState = rescaleState(newState, factor);
    }

    public bool TryMerge(IMergeableAction action)
    {
        if (!mergeEnabled)
            return false;

        // The generic arguments must match exactly, so an action carrying a different state type
        // never merges.
        if (action is not ChangeObjectStateAction<TVisualObject, TState> other)
            return false;

        if (!ReferenceEquals(visualObject, other.visualObject))
            return false;
        if (actionKind != other.actionKind)
            return false;

        // Only the newer end state is taken; oldState stays as first recorded, so one undo returns
        // past every merged step.
        newState = other.newState;

        return true;
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", actionKind.GetDescription(), visualObject);
    }
}
