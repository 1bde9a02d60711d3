using VelreTix.Common;
using System.Windows.Forms;

namespace VelreTix
{
    /// <summary>
    /// Same rule as the screenshot variant, applied to the video direct-link option.
    /// </summary>
    class ChangeDirectVideoLinkUseCase
    {
        private readonly TabControl tabControl1;
        private readonly TabPage tabBuy;
        private readonly CheckBox checkBox;
        private readonly Settings settings;

        public ChangeDirectVideoLinkUseCase(TabControl tabControl1, TabPage tabBuy, CheckBox checkBox, Settings settings)
        {
            this.tabControl1 = tabControl1;
            this.tabBuy = tabBuy;
            this.checkBox = checkBox;
            this.settings = settings;
        }

        internal void Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");

            // Without Pro, the check is undone and the buy tab opened. The setting stays unchanged
            // and the End line is skipped.
            if (checkBox.Checked && !ProStatus.Active)
            {
                checkBox.Checked = false;
                tabControl1.SelectedTab = tabBuy;
                return;
            }

            settings.UseDirectLinkForVideo = checkBox.Checked;
            settings.ApplyUpdates();

            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
