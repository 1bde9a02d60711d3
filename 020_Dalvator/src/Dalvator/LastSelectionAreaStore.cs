/*
 * Persists the last selection as a screen rectangle in the settings and restores it into an
 * overlay window. The getter and setter delegates pick which settings field is used, so one class
 * can serve several fields. Save writes and saves the settings only when the value differs.
 * TryRestore needs a stored rectangle with positive size that lies wholly inside one monitor.
 */
using System;
using System.Drawing;
using System.Linq;

namespace Dalvator
{
    public class LastSelectionAreaStore
    {
        private readonly SettingsManager settingsManager;
        private readonly Func<Settings, Rectangle> getLastSelectionArea;
        private readonly Action<Settings, Rectangle> setLastSelectionArea;

        public LastSelectionAreaStore(
            SettingsManager settingsManager,
            Func<Settings, Rectangle> getLastSelectionArea,
            Action<Settings, Rectangle> setLastSelectionArea)
        {
            this.settingsManager = settingsManager;
            this.getLastSelectionArea = getLastSelectionArea;
            this.setLastSelectionArea = setLastSelectionArea;
        }

        public void Save(AreaSelectionManager areaSelectionManager)
        {
            // This is an empty Rectangle when the area has no owner or cannot be converted, so
            // such a selection is stored as empty, which TryRestore then skips.
            var area = areaSelectionManager.GetAreaInScreenCoordinates();

            if (this.getLastSelectionArea(this.settingsManager.Settings) != area)
            {
                this.setLastSelectionArea(this.settingsManager.Settings, area);
                this.settingsManager.SaveSettings();
            }
        }

        public void TryRestore<TContext>(
            OverlayWindowManager<TContext> overlayWindowManager,
            OverlayWindowStateManager stateManager,
            AreaSelectionManager areaSelectionManager)
            where TContext : OverlayWindowContext
        {
            var lastSelectionArea = this.getLastSelectionArea(this.settingsManager.Settings);
            if (lastSelectionArea.Width <= 0 || lastSelectionArea.Height <= 0)
            {
                return;
            }

            // Contains requires full containment, so a rectangle spanning two monitors matches no
            // context and nothing is restored.
            var targetContext = overlayWindowManager.Contexts.FirstOrDefault(
                x => x.Monitor.GetRectangle().Contains(lastSelectionArea));
            if (targetContext is null)
            {
                return;
            }

            targetContext.OverlayWindow.Activate();
            // The window enters Selecting with its view model before the area is set, then moves
            // to Selected with no view model.
            stateManager.SetState(OverlayWindowState.Selecting, targetContext.OverlayWindowVM);
            areaSelectionManager.SetArea(
                targetContext.OverlayWindow.RectFromScreen(lastSelectionArea.ToRect()),
                targetContext.OverlayWindowVM);
            stateManager.SetState(OverlayWindowState.Selected, null);
        }
    }
}
