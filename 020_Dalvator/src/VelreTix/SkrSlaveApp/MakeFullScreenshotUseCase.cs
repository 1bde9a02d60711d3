/*
 * Works like the other screenshot use cases, but passes the tag skrcmd_make_full_screenshot to
 * MakeScreenshotUseCase along with the parent form, settings and controller.
 */
using System.Windows.Forms;

namespace VelreTix.SkrSlaveApp
{
    /// <summary>
    /// Make screenshot of full screen
    /// </summary>
    internal class MakeFullScreenshotUseCase : MakeScreenshotUseCase
    {
        public MakeFullScreenshotUseCase(Form parent,
                                         Settings settings,
                                         IIPCProxy controller
            ) : base(parent,
                     settings,
                     "skrcmd_make_full_screenshot",
                     controller)
        { }
    }
}
