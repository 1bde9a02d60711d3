using VelreTix.Common;
using System.Windows.Forms;

namespace VelreTix
{
    class SelectScreenshotFileTypeUseCase
    {
        private readonly ComboBox cmb;
        private readonly Settings settings;
        private readonly ComboBox cmbJpegQuality;
        private readonly Label label2;
        private readonly Label proLabel;

        public SelectScreenshotFileTypeUseCase(ComboBox cmb, ComboBox cmbJpegQuality, Label label2, Label proLabel, Settings settings)
        {
            this.cmb = cmb;
            this.cmbJpegQuality = cmbJpegQuality;
            this.label2 = label2;
            this.proLabel = proLabel;
            this.settings = settings;
        }

        internal void Execute()
        {
            AppLogger.Logger.Info($"{GetType().Name}: Start");

            // JPEG is always allowed; any other choice needs Pro. "PNG - ПРО" hides the quality
            // controls, while other allowed choices show them, with the Pro label only for non-Pro
            // users.
            if (ProStatus.Active || cmb.SelectedItem.ToString() == "JPEG")
            {
                if(cmb.SelectedItem.ToString() == "PNG - ПРО")
                {
                    label2.Visible = false;
                    proLabel.Visible = false;
                    cmbJpegQuality.Visible = false;
                }
                else
                {
                    label2.Visible = true;
                    proLabel.Visible = !ProStatus.Active;
                    cmbJpegQuality.Visible = true;
                }

                // The combo index is stored, so item order defines the saved value.
                settings.ScreenshotFileType = cmb.SelectedIndex;
                settings.ApplyUpdates();
            }
            else
            {
                // A non-Pro choice opens the buy tab and puts the combo back on JPEG. The setting
                // is not written.
                CommonActions.OpenBuyProTab();
                cmb.SelectedItem = "JPEG";
            }

            AppLogger.Logger.Info($"{GetType().Name}: End");
        }
    }
}
