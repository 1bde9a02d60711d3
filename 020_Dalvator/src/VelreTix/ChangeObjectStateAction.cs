/*
 * Generic undo step that moves an object between two states through a delegate supplied by the
 * caller: Undo applies the old state and Redo applies the new one. When merging is enabled, a
 * later action of the same kind on the same object is folded into this one. A run of changes then
 * undoes in a single step back to the first old state.
 */
using Common;
using System;

namespace VelreTix
{
    public class ChangeObjectStateAction<TVisualObject, TState> : IMergeableAction
    {
        private readonly UndoActionKind actionKind;
        private readonly TVisualObject visualObject;
        private readonly TState oldState;
        private TState newState;
        private readonly Action<TVisualObject, TState> applyState;
        private readonly bool mergeEnabled;

        public ChangeObjectStateAction(UndoActionKind actionKind, TVisualObject visualObject, TState oldState, TState newState, Action<TVisualObject, TState> applyState,
            bool mergeEnabled = false)
        {
            this.actionKind = actionKind;
            this.visualObject = visualObject;
            this.oldState = oldState;
            this.newState = newState;
            this.applyState = applyState;
            this.mergeEnabled = mergeEnabled;
        }

        public void Undo()
        {
            applyState(visualObject, oldState);
        }

        public void Redo()
        {
            applyState(visualObject, newState);
        }

        public bool TryMerge(IMergeableAction action)
        {
            if (!mergeEnabled)
                return false;

            // Only the mergeEnabled flag of this older action is checked. Only newState is copied
            // from the incoming action, so oldState keeps the state from before the first change.
            if (action is not ChangeObjectStateAction<TVisualObject, TState> moveAction)
                return false;

            if (!ReferenceEquals(visualObject, moveAction.visualObject))
                return false;

            if (actionKind != moveAction.actionKind)
                return false;

            newState = moveAction.newState;
            return true;
        }

        public override string ToString() => $"{actionKind.GetDescription()} {visualObject}";
    }
}
