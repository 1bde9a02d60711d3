/*
 * Runs when the microphone or system-audio option changes. When both boxes are checked, it asks
 * the slave app over IPC to test capturing both together and calls the failure callback if that
 * test fails; in every case that does not throw, it then applies the settings.
 */
using System;
using System.Windows.Forms;
using VelreTix.SkrSlaveApp;

namespace VelreTix.UseCases
{
    internal class ChangeMicOrSoundOptionUseCase
    {
        private CheckBox _chkMic;
        private CheckBox _chkAudio;
        private Settings _settings;
        private IIPCProxy _slaveAppController;
        private Action _onFailed;

        public ChangeMicOrSoundOptionUseCase(CheckBox chkMic, CheckBox chkAudio, Settings settings, IIPCProxy slaveAppController, Action onFailed)
        {
            _chkMic = chkMic;
            _chkAudio = chkAudio;
            _settings = settings;
            _slaveAppController = slaveAppController;
            _onFailed = onFailed;
        }

        /// <summary>
        /// async void, so callers can neither await it nor see its exceptions; the catch-all below
        /// keeps a failure from escaping and reports it through _onFailed instead.
        /// </summary>
        internal async void Execute()
        {
            AppLogger.Logger.Info(GetType().Name + ": Start");

            try
            {
                // With one source or none selected, no test runs and the settings are applied
                // straight away.
                if (_chkMic.Checked && _chkAudio.Checked)//Mic + Audio
                {
                    var testCaptureSlaveAppCmd = new TestAudioCaptureCapabilitiesSlaveAppCommand(_slaveAppController, _chkMic.Checked, _chkAudio.Checked);

                    bool soundTestOk = await testCaptureSlaveAppCmd.Execute();
                    if (!soundTestOk)
                    {
                        _onFailed?.Invoke();
                    }
                }

                // Reached even after a failed test, because a failure there only invokes the
                // callback.
                _settings.ApplyUpdates();

            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);

                _onFailed?.Invoke();
            }

            AppLogger.Logger.Info(GetType().Name + ": End");
        }
    }
}
