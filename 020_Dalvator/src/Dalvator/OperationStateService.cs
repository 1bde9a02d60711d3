/*
 * Tracks the one operation that may run at a time, and whether a Video operation is currently
 * recording. TryStartOperation refuses while another operation is active. StopOperation clears
 * both the operation and the recording flag. Only operation changes raise CurrentOperationChanged;
 * recording changes don't.
 */
using System;

namespace Dalvator
{
    public class OperationStateService : IOperationStateProvider
    {
        public OperationType CurrentOperation { get; private set; }

        public bool IsRecording { get; private set; }

        public event EventHandler CurrentOperationChanged;

        public bool TryStartOperation(OperationType type)
        {
            // None cannot be "started", because that would leave the service looking idle.
            if (CurrentOperation != OperationType.None || type == OperationType.None)
            {
                return false;
            }

            CurrentOperation = type;
            CurrentOperationChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void StopOperation()
        {
            if (CurrentOperation == OperationType.None)
            {
                return;
            }

            CurrentOperation = OperationType.None;
            // Stopping the operation also ends any recording inside it.
            IsRecording = false;

            CurrentOperationChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool TryStartRecording()
        {
            // Recording is only allowed inside an active Video operation, and a second start is
            // refused.
            if (CurrentOperation != OperationType.Video || IsRecording)
            {
                return false;
            }

            IsRecording = true;
            return true;
        }

        public void StopRecording()
        {
            IsRecording = false;
        }
    }
}
