using VelreTix.Common;
using System.Windows.Forms;

namespace VelreTix
{
    class SelectVideoQualityUseCase
    {
        private TabControl tabControl1;
        private TabPage tabBuy;
        private ComboBox cmb;
        private Settings settings;

        public SelectVideoQualityUseCase()
        {

        }

        public SelectVideoQualityUseCase(TabControl tabControl1, TabPage tabBuy, ComboBox cmb, Settings settings)
        {
            this.tabControl1 = tabControl1;
            this.tabBuy = tabBuy;
            this.cmb = cmb;
            this.settings = settings;
        }

        internal void Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");

            var originalVideoQualityLevel = settings.VideoQualityLevel;

            // Indices 2 and 3 need Pro. Without it the combo goes back to the stored level, the
            // buy tab opens and nothing is saved.
            if (cmb.SelectedIndex == 2 || cmb.SelectedIndex == 3)
            {
                if (!ProStatus.Active)
                {
                    cmb.SelectedIndex = originalVideoQualityLevel;
                    tabControl1.SelectedTab = tabBuy;
                    return;
                }
            }

            // Saved as the index, so combo item order is the setting value.
            settings.VideoQualityLevel = cmb.SelectedIndex;
            settings.ApplyUpdates();

            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
