/*
 * Pulls the editor state from the slave app over IPC: colour, last used element, pen radius, last
 * save folder and last selected region. It stores that state in the local settings and logs and
 * swallows any failure.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VelreTix.SkrSlaveApp;
using VelreTix.SkrChildApp.Commands;

namespace VelreTix.UseCases
{
    internal class GetCurrentEditorSettingsFromSkrfunUseCase
    {
        private Settings _settings;
        private IIPCProxy _slaveAppController;

        public GetCurrentEditorSettingsFromSkrfunUseCase(Settings settings, IIPCProxy slaveAppController)
        {
            _settings = settings;
            _slaveAppController = slaveAppController;
        }

        internal async System.Threading.Tasks.Task Execute()
        {
            AppLogger.Logger.Info(GetType().Name + ": Start");

            try
            {
                var editorSettings = await new GetCurrentEditorSettingsSlaveAppCommand(_slaveAppController).Execute();
                _settings.EditorColor = editorSettings.EditorColor;
                _settings.EditorLastUsedElement = editorSettings.EditorLastUsedElement;
                _settings.EditorPenRadius = editorSettings.EditorPenRadius;
                _settings.ScreenshotsLastSavePath = editorSettings.ScreenshotsLastSavePath;
                // Stored as a four-element list in left, top, right, bottom order; for example, a
                // region from (10,20) to (110,220) becomes [10, 20, 110, 220].
                _settings.PreviouslySelectedRegion = new List<int>() {
                    editorSettings.PerviouslySelectedRegionLeft,
                    editorSettings.PerviouslySelectedRegionTop,
                    editorSettings.PerviouslySelectedRegionRight,
                    editorSettings.PerviouslySelectedRegionBottom
                };

                // Saved only after every field is copied, so an IPC failure before this point
                // saves nothing.
                _settings.ApplyUpdates();
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);
            }

            AppLogger.Logger.Info(GetType().Name + ": End");
        }
    }
}
