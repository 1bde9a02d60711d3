/*
 * Borderless, topmost window in the lower right corner that shows a message and a progress bar;
 * its button cancels the caller's token source. SetMessage and UpdateProgress may be called from
 * any thread and use Invoke to reach the UI thread.
 */
using VelreTix.Properties;

using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

#nullable enable
namespace VelreTix
{
    public partial class UploadProgressForm : Form
    {
        /// <summary>
        /// This may be null, in which case the button does nothing.
        /// </summary>
        private CancellationTokenSource? _cts;

        public UploadProgressForm(CancellationTokenSource? cts, string? message = null)
        {
            _cts = cts;
            InitializeComponent();

            // A null or empty message keeps the designer's default text.
            if (!string.IsNullOrEmpty(message))
            {
                label1.Text = message;
            }
        }

        public void SetMessage(string message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            if (InvokeRequired) { // Cross-thread operation management
                Invoke(new Action(() => {
                    SetMessage(message);
                }));
                return;
            }

            label1.Text = message;
        }

        private void button1_Click(object sender, EventArgs e)
        {
			_cts?.Cancel();
        }

        public void UpdateProgress(int progress)
        {
			if (InvokeRequired)
			{
				Invoke(new Action<int>(UpdateProgress), progress);
				return;
			}

			// Value must lie within the bar's Minimum and Maximum, 0 to 100 by default, or
			// ProgressBar throws.
			progressBar1.Value = progress;
        }

		private void UploadProgressForm_Load(object sender, EventArgs e) // Set window position to lower right corner of primary screen
		{
			Rectangle primaryScreenWorkingArea = Screen.PrimaryScreen.WorkingArea;
			// For a working area whose right edge is 1920 and a form width of 382, Left becomes
			// 1538.
			Left = primaryScreenWorkingArea.Right - Width;
			Top = primaryScreenWorkingArea.Bottom - Height;
		}
	}
}
