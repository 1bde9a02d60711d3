using System;
using System.Windows;
using System.Windows.Input;
using Common;

namespace Dalvator
{
    /// <summary>
    /// Encapsulates visual object editing behavior for a single active recording session.
    /// </summary>
    internal class VideoRecordingDrawingSession : BaseDisposable
    {
        private readonly OverlayWindowStateManager stateManager;
        private readonly OverlayWindowManager<OverlayWindowContext> overlayWindowManager;
        private readonly UndoManager undoManager;
        private readonly DrawingWindowVM drawingWindowVM;
        private readonly VisualObjectEditor visualObjectEditor;
        private readonly VideoRecordingDrawingAutoClearManager autoClearManager;

        [UIThread]
        public VideoRecordingDrawingSession(
            SettingsManager settingsManager,
            OverlayWindowStateManager stateManager,
            AreaSelectionManager areaSelectionManager,
            OverlayWindowManager<OverlayWindowContext> overlayWindowManager,
            DrawingWindowVM drawingWindowVM
        )
        {
            this.stateManager = stateManager;
            this.overlayWindowManager = overlayWindowManager;
            this.drawingWindowVM = drawingWindowVM;

            // The session shares the drawing window's undo history, so clearing it on dispose
            // clears that shared history.
            undoManager = drawingWindowVM.UndoManager;
            drawingWindowVM.PropertyChanged += DrawingWindowVM_PropertyChanged;

            visualObjectEditor = new VisualObjectEditor(
                settingsManager,
                drawingWindowVM,
                overlayWindowManager.Contexts,
                areaSelectionManager,
                stateManager,
                undoManager,
                NumberingMode.AfterLast
            );
            autoClearManager = new VideoRecordingDrawingAutoClearManager(
                settingsManager,
                stateManager,
                undoManager,
                visualObjectEditor,
                overlayWindowManager.Contexts
            );

            // Every overlay context gets the handlers, since the selected context can change
            // during the session; dispose removes them from the same set.
            foreach (var context in overlayWindowManager.Contexts)
            {
                context.OverlayWindow.PreviewMouseRightButtonDown += OverlayWindow_PreviewMouseRightButtonDown;
                context.OverlayWindow.PreviewMouseWheel += OverlayWindow_PreviewMouseWheel;
            }
            // The overlays only become capturing after this, so mouse transparency is applied
            // again once capture starts.
            stateManager.CaptureStarted += StateManager_CaptureStarted;

            // Settings are restored before the state check below, so a tool restored from settings
            // also switches the state.
            visualObjectEditor.RestoreSettings();

            // After the session restored the current settings, apply the stored tool if necessary
            if (drawingWindowVM.SelectedTool != DrawingTool.None)
            {
                stateManager.SetState(OverlayWindowState.DrawingToolSelected);
            }

            // Mouse events would not be passed through to foreground apps while a tool is selected
            UpdateMouseTransparency();
        }

        [UIThread]
        public bool ProcessKey(Key key, ModifierKeys modifiers)
        {
            return visualObjectEditor.ProcessKey(key, modifiers);
        }

        [UIThread]
        public void DeselectTool()
        {
            if (drawingWindowVM.SelectedTool == DrawingTool.None)
            {
                // A drawing tool was not selected, so there is no need to deselect it
                return;
            }
            if (stateManager.State == OverlayWindowState.EditingText)
            {
                // A text is being edited, move the focus back to the overlay window
                Keyboard.Focus(overlayWindowManager.GetSelectedContext().OverlayWindow);
            }
            // Checked after the text focus move, so focus is returned even when an ongoing process
            // keeps the tool selected.
            if (stateManager.State.IsProcess())
            {
                // Never break a process while it's progressing
                // In case a drawing tool has been activated for performing this
                // process it will be deactivated as soon as the process is aborted
                return;
            }

            // Deselection causes the full recording session to abort
            drawingWindowVM.SelectedTool = DrawingTool.None;
        }

        [UIThread]
        public void ProcessMouseWheel(MouseWheelEventArgs e)
        {
            visualObjectEditor.ProcessMouseWheel(e);
        }

        private void DrawingWindowVM_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DrawingWindowVM.SelectedTool))
            {
                UpdateMouseTransparency();
            }
        }

        private void StateManager_CaptureStarted(object? sender, EventArgs e)
        {
            UpdateMouseTransparency();
        }

        private void OverlayWindow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            visualObjectEditor.OverlayWindow_PreviewMouseRightButtonDown(sender, e);
        }

        private void OverlayWindow_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            visualObjectEditor.ProcessMouseWheel(e);
        }

        /// <summary>
        /// Only the selected context's overlay is switched; other overlays keep their current mouse
        /// behavior.
        /// </summary>
        private void UpdateMouseTransparency()
        {
            // Coming here from the session constructor, the overlays would still be hidden
            // Hence, checking IsCapturing is necessary
            if (!stateManager.IsCapturing)
            {
                return;
            }

            var overlayWindow = overlayWindowManager.GetSelectedContext().OverlayWindow;
            if (drawingWindowVM.SelectedTool != DrawingTool.None)
            {
                overlayWindow.MakeOpaqueForMouseEvents();
            }
            else
            {
                overlayWindow.MakeTransparentForMouseEvents();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The recording is about to end so don't touch the AutoClear timer any more
                autoClearManager.Dispose();

                // Save selected settings to keep them across recording sessions
                visualObjectEditor.SaveSettings();

                drawingWindowVM.PropertyChanged -= DrawingWindowVM_PropertyChanged;
                stateManager.CaptureStarted -= StateManager_CaptureStarted;
                visualObjectEditor.Detach();

                // Undo entries refer to visual objects that are detached below, so the history is
                // dropped with them.
                undoManager.Clear();
                stateManager.SetState(OverlayWindowState.Selected);

                foreach (var context in overlayWindowManager.Contexts)
                {
                    var overlayWindowVM = context.OverlayWindowVM;
                    // Each object is detached before the collection is cleared, since clearing
                    // alone would leave them attached.
                    foreach (var visualObjectVM in overlayWindowVM.VisualObjects)
                    {
                        visualObjectVM.Detach();
                    }
                    overlayWindowVM.VisualObjects.Clear();
                    (overlayWindowVM.FloatingObject as VisualObjectVM)?.Detach();
                    overlayWindowVM.FloatingObject = null;
                    context.OverlayWindow.PreviewMouseRightButtonDown -= OverlayWindow_PreviewMouseRightButtonDown;
                    context.OverlayWindow.PreviewMouseWheel -= OverlayWindow_PreviewMouseWheel;
                }

                // Only while capturing, matching UpdateMouseTransparency, so an overlay that never
                // became opaque is left untouched.
                if (stateManager.IsCapturing)
                {
                    overlayWindowManager.GetSelectedContext().OverlayWindow.MakeTransparentForMouseEvents();
                }
            }
        }
    }
}
