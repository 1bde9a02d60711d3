/*
 * Reply shape for a license activation: "code" is mapped by name onto
 * LicenseKeyActivationResponseCode by StringEnumConverter, and "end_date" is read as a long.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelreTix.SkrApi
{
    /// <summary>
    /// Declaration of data from Solvivio APIs
    /// </summary>

    public class SkrApiLicenseData
    {
        [JsonProperty("code")]
        [JsonConverter(typeof(StringEnumConverter))]
        public LicenseKeyActivationResponseCode Code { get; set; }

        [JsonProperty("end_date")]
        public long EndDate { get; set; }
    }
}
