/*
 * Screenshot use case whose only own part is the command tag skrcmd_make_window_screenshot, handed
 * to MakeScreenshotUseCase together with the parent form, settings and controller.
 */
using System.Windows.Forms;

namespace VelreTix.SkrSlaveApp
{
    /// <summary>
    /// Make screenshot of current active window
    /// </summary>
    internal class MakeActiveWindowScreenshotUseCase : MakeScreenshotUseCase
    {
        public MakeActiveWindowScreenshotUseCase(
            Form parent,
            Settings settings,
            IIPCProxy controller) : base(parent,
                                         settings,
                                         "skrcmd_make_window_screenshot",
                                         controller)
        { }
    }
}
