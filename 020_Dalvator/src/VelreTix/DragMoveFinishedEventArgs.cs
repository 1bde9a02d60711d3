/*
 * Event arguments carrying a single read-only flag, IsMoved, fixed at construction.
 */
using System;
using System.Windows;

namespace VelreTix
{
    public class DragMoveFinishedEventArgs : EventArgs
    {
        public bool IsMoved { get; }

        public DragMoveFinishedEventArgs(bool isMoved) => IsMoved = isMoved;
    }
}
