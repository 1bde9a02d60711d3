/*
 * Persists a LicenseKey as one Base64 string. The key's fields go into a private DTO, which is
 * serialized to JSON, passed through SkrAes128 with cryptoKey, and Base64-encoded. Reading
 * reverses these steps and derives the valid flag when the stored data lacks one.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Dalvator;

public class LicenseKeyJsonConverter : JsonConverter<LicenseKey>
{
    private static readonly byte[] cryptoKey = "CRYPTO_KEY_HERE!"u8.ToArray();

    public override LicenseKey ReadJson(JsonReader reader, Type objectType, LicenseKey existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var encrypted = (string)reader.Value!;
        // A null or empty value gives a default LicenseKey without calling SkrAes128.
        if (string.IsNullOrEmpty(encrypted))
            return new LicenseKey();

        var aes128 = new SkrAes128(cryptoKey, Convert.FromBase64String(encrypted));
        var dto = JsonConvert.DeserializeObject<LicenseKeyDto>(aes128.Decode())!;
        // A stored valid flag is used as is. Only when it is absent is validity computed as a
        // non-empty key checked less than seven days ago: last checked three days ago gives true,
        // eight days ago gives false.
        var valid = dto.Valid ?? !string.IsNullOrEmpty(dto.Key)
            && DateTimeOffset.UtcNow < dto.LastChecked + TimeSpan.FromDays(7);

        return new LicenseKey(dto.Key, dto.EndDate, dto.LastChecked, valid, dto.PlanId);
    }

    public override void WriteJson(JsonWriter writer, LicenseKey value, JsonSerializer serializer)
    {
        // A null key is written as a default LicenseKey, so the output is always a string.
        value ??= new LicenseKey();
        var json = JsonConvert.SerializeObject(new LicenseKeyDto
        {
            Key = value.Key,
            EndDate = value.ExpiresAt,
            LastChecked = value.LastSuccessfulCheckAt,
            Valid = value.Valid,
            PlanId = value.PlanId,
        });
        var encrypted = Convert.ToBase64String(new SkrAes128(cryptoKey, json).Encode());
        writer.WriteValue(encrypted);
    }

    private class LicenseKeyDto
    {
        [JsonProperty("key")]
        public string? Key { get; set; }

        /// <summary>
        /// Both dates are stored as Unix timestamps.
        /// </summary>
        [JsonProperty("end_date")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.UnixDateTimeConverter))]
        public DateTimeOffset EndDate { get; set; }

        [JsonProperty("last_checked")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.UnixDateTimeConverter))]
        public DateTimeOffset LastChecked { get; set; }

        [JsonProperty("valid")]
        public bool? Valid { get; set; }

        [JsonProperty("plan_id")]
        public string? PlanId { get; set; }
    }
}
