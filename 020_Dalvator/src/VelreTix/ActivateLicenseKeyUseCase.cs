/*
 * Pulls a license key out of pasted text, where it sits between two marker sequences, and sends it
 * with the computer id and app id to the activation API. The response code picks the result: only
 * an activated key yields a filled license and a success notice, while the listed failure codes or
 * an exception give a failure notice and an empty license.
 */
namespace VelreTix
{
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using VelreTix.SkrApi;

    internal class ActivateLicenseKeyUseCase
    {
        private Settings _settings;
        private string _key;
        private string _compId;

        public event Action OperationCompleted;
        private const string LicenseKeyBeginSeq = "SkLkBs";
        private const string LicenseKeyEndSeq = "SkLkEs";

        public ActivateLicenseKeyUseCase(Settings settings, string key, string compId)
        {
            this._settings = settings;
            // The raw text is reduced to the key here, so an empty string is stored when no valid
            // key is found.
            this._key = this.GetLicenseKeyFromText(key);
            this._compId = compId;
        }

        internal async Task<SkrLicense> Execute()
        {
            SkrLicense license = SkrLicense.Empty;

            try
            {
                var LicenseData = await new SkrApiActivateLicense(this._key, _compId, _settings.AppId).Request();
                // Codes not listed in this switch leave the license empty and show no notice.
                switch (LicenseData.Code)
                {
                    case LicenseKeyActivationResponseCode.LICENSE_KEY_ACTIVATED:

                        license = new SkrLicense(this._key, LicenseData.EndDate, 0);
                        CommonActions.NotifyUser?.Invoke(false, Properties.Resources.LicenseActivationOk, null);
                        break;

                    case LicenseKeyActivationResponseCode.LICENSE_KEY_STATUS_UNKNOWN:
                    case LicenseKeyActivationResponseCode.LICENSE_KEY_REVOKED:
                    case LicenseKeyActivationResponseCode.LICENSE_KEY_INVALID:
                    case LicenseKeyActivationResponseCode.LICENSE_KEY_EXPIRED:
                    case LicenseKeyActivationResponseCode.LICENSE_KEY_TAKEN:
                        CommonActions.NotifyUser?.Invoke(true, Properties.Resources.LicenseActivationFailed, null);
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);
                CommonActions.NotifyUser?.Invoke(true, Properties.Resources.LicenseActivationFailed, null);
            }
        
            // Raised on every path, success or failure, before the result is returned.
            OperationCompleted?.Invoke();
            return license;
        }

        /*
        'SkLkBs'
        'SkLkEs'
        */
        public string GetLicenseKeyFromText(string key)
        {
            try
            {
                Int32 BeginSequencePos = key.IndexOf(LicenseKeyBeginSeq);
                Int32 EndSequencePos = key.IndexOf(LicenseKeyEndSeq, BeginSequencePos);

                if (BeginSequencePos == -1 || EndSequencePos == -1)
                    return "";

                // Example: in "xxSkLkBsQUJDSkLkEsyy" the begin marker is at 2, so the key starts
                // at 8; the end marker is at 12, giving the 4-character key "QUJD".
                BeginSequencePos += LicenseKeyBeginSeq.Length;

                if (EndSequencePos <= BeginSequencePos || EndSequencePos > key.Length )
                    return "";

                var LicenseKey = key.Substring(BeginSequencePos, EndSequencePos - BeginSequencePos);
                byte[] StringBytes = Convert.FromBase64String(LicenseKey);

                // The key must be valid Base64 and decode to text longer than one character;
                // otherwise an exception or this check gives an empty result.
                if(System.Text.Encoding.UTF8.GetString(StringBytes).Length <= 1)
                    return "";

                return LicenseKey;

            }
            catch (Exception ex)
            {
                AppLogger.Logger.Error(ex);
                return "";
            }

        }
    }
}
