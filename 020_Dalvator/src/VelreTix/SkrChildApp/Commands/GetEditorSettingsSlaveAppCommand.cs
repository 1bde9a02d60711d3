/*
 * Asks the child app for its current editor settings. It sends skrcmd_get_current_editor_settings
 * with no arguments, waits up to five seconds for a reply with the same tag, and maps the reply's
 * fields by position into EditorSettingsDto.
 */
using VelreTix.SkrSlaveApp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelreTix.SkrChildApp.Commands
{
    internal class EditorSettingsDto
    {
        public int EditorColor { get; internal set; }
        public int EditorLastUsedElement { get; internal set; }
        public int EditorPenRadius { get; internal set; }
        public string ScreenshotsLastSavePath { get; set; }
        public int PerviouslySelectedRegionLeft { get; internal set; }
        public int PerviouslySelectedRegionTop { get; internal set; }
        public int PerviouslySelectedRegionRight { get; internal set; }
        public int PerviouslySelectedRegionBottom { get; internal set; }
    }

    internal class GetCurrentEditorSettingsSlaveAppCommand : IIPCCommand
    {
        private IIPCProxy controller;

        /// <summary>
        /// Explicit implementation, so the command fits IIPCCommand while the public Execute
        /// returns the parsed settings.
        /// </summary>
        async Task IIPCCommand.Execute()
        {
            await Execute();
        }

        public GetCurrentEditorSettingsSlaveAppCommand(IIPCProxy controller)
        {
            this.controller = controller;
        }

        public TimeSpan MaxExecutionTime => TimeSpan.FromSeconds(5);

        public async Task<EditorSettingsDto> Execute()
        {
            await controller.SendCommand("skrcmd_get_current_editor_settings", new List<string>());
            var fields = await controller.ReceiveCommandResult("skrcmd_get_current_editor_settings", MaxExecutionTime);
            // A null or empty reply throws before any parsing.
            if (fields == null || fields.Count() < 1)
            {
                throw new Exception($"Invalid response from {controller.Name} for tag skrcmd_get_current_editor_settings");
            }
            // Reply order: 0 color, 1 last used element, 2 pen radius, 3 save path kept as text, 4
            // to 7 region left, top, right and bottom. int.Parse throws FormatException on a
            // non-numeric field.
            return new EditorSettingsDto()
            {
                EditorColor = int.Parse(fields[0]),
                EditorLastUsedElement = int.Parse(fields[1]),
                EditorPenRadius = int.Parse(fields[2]),
                ScreenshotsLastSavePath = fields[3],
                PerviouslySelectedRegionLeft = int.Parse(fields[4]),
                PerviouslySelectedRegionTop = int.Parse(fields[5]),
                PerviouslySelectedRegionRight = int.Parse(fields[6]),
                PerviouslySelectedRegionBottom = int.Parse(fields[7]),
            };
        }
    }
}
