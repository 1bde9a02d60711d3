using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Dalvator;

/// <summary>
/// Clears the drawings of a recording session once no drawing action has been applied for the
/// number of seconds the settings give (VideoDrawingAutoClearSeconds; null turns it off).
/// </summary>
internal sealed class VideoRecordingDrawingAutoClearManager : IDisposable
{
    private readonly Settings settings;
    private readonly OverlayWindowStateManager stateManager;
    private readonly UndoManager undoManager;
    private readonly VisualObjectEditor visualObjectEditor;
    private readonly IReadOnlyCollection<OverlayWindowContext> contexts;
    private readonly DispatcherTimer timer = new();

    [UIThread]
    public VideoRecordingDrawingAutoClearManager(
        SettingsManager settingsManager,
        OverlayWindowStateManager stateManager,
        UndoManager undoManager,
        VisualObjectEditor visualObjectEditor,
        IReadOnlyCollection<OverlayWindowContext> contexts)
    {
        settings = settingsManager.Settings;
        this.stateManager = stateManager;
        this.undoManager = undoManager;
        this.visualObjectEditor = visualObjectEditor;
        this.contexts = contexts;
        timer.Tick += Timer_Tick;
        undoManager.ActionApplied += UndoManager_ActionApplied;
        stateManager.StateChanged += StateManager_StateChanged;
    }

    private void UndoManager_ActionApplied(object? sender, ActionAppliedEventArgs e)
    {
        // Every edit, undo or redo starts the countdown again.
        Restart();
    }

    private void StateManager_StateChanged(object? sender, OverlayWindowStateChangedEventArgs e)
    {
        // Nothing is cleared in the middle of drawing, moving or typing; the countdown starts
        // again when that ends.
        if (e.New.IsProcess())
            timer.Stop();
        else if (e.Old.IsProcess())
            Restart();
    }

    private void Restart()
    {
        timer.Stop();
        // The delay is read each time, so a change made on the drawing panel applies at once.
        if (settings.VideoDrawingAutoClearSeconds is not int seconds)
            return;
        timer.Interval = TimeSpan.FromSeconds(seconds);
        timer.Start();
    }

    private void Timer_Tick(object? sender, EventArgs e)
    {
        timer.Stop();
        if (stateManager.State.IsProcess())
            return;

        foreach (var context in contexts)
        {
            foreach (var visualObject in context.OverlayWindowVM.VisualObjects.ToList())
                visualObjectEditor.DeleteObjectPermanently(visualObject);
        }
    }

    public void Dispose()
    {
        timer.Stop();
        timer.Tick -= Timer_Tick;
        undoManager.ActionApplied -= UndoManager_ActionApplied;
        stateManager.StateChanged -= StateManager_StateChanged;
    }
}
