using VelreTix.Common;
using System.Windows.Forms;

namespace VelreTix
{
    /// <summary>
    /// Toggles the direct-link option for screenshots. Only turning it on needs Pro; turning it off
    /// is always saved.
    /// </summary>
    internal class ChangeDirectScreenshotLinkUseCase
    {
        private readonly TabControl tabControl1;
        private readonly TabPage tabBuy;
        private readonly CheckBox checkBox;
        private readonly Settings settings;

        public ChangeDirectScreenshotLinkUseCase(TabControl tabControl1, TabPage tabBuy, CheckBox checkBox, Settings settings)
        {
            this.tabControl1 = tabControl1;
            this.tabBuy = tabBuy;
            this.checkBox = checkBox;
            this.settings = settings;
        }

        internal void Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");

            // Without Pro, the box is unchecked again and the buy tab is shown. Nothing is saved
            // and the End line is not logged.
            if (checkBox.Checked && !ProStatus.Active)
            {
                checkBox.Checked = false;
                tabControl1.SelectedTab = tabBuy;
                return;
            }

            settings.UseDirectLinkForScreenshot = checkBox.Checked;
            settings.ApplyUpdates();

            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
