/*
 * Passes the tag skrcmd_make_region_screenshot to MakeScreenshotUseCase; everything else comes
 * from the base.
 */
using System.Windows.Forms;

namespace VelreTix.SkrSlaveApp
{
    /// <summary>
    /// Make screenshot of region
    /// </summary>
    internal class MakeRegionScreenshotUseCase : MakeScreenshotUseCase
    {
        public MakeRegionScreenshotUseCase(Form parent, Settings settings, IIPCProxy controller) :
            base(parent, settings, "skrcmd_make_region_screenshot", controller)
        { }
    }
}
