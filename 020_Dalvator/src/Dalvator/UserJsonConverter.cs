/*
 * Stores a User as one JSON string value. The user's fields are copied into a private DTO,
 * serialized to JSON, passed through SkrAes128 Encode with a static 16-byte key and written as
 * Base64. Reading reverses those steps, and an empty or null string yields a new User. The key is
 * chosen from AppInfoProvider.IsSolvivio once, when the type is initialized, so writer and reader
 * must run under the same setting for stored data to read back.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalvator;

public class UserJsonConverter : JsonConverter<User>
{
    private static readonly byte[] cryptoKey = AppInfoProvider.IsSolvivio ? [0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00] : [0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01];
    
    public override User ReadJson(JsonReader reader, Type objectType, User existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        // The cast assumes the token holds a string or null; any other value type throws
        // InvalidCastException here.
        var jsonString = (string)reader.Value;
        if (string.IsNullOrEmpty(jsonString))
        {
            return new User();
        }

        // Logic to decrypt json data using my aes class before deserializing
        var encodedData = Convert.FromBase64String(jsonString);
        var jsonData = JsonConvert.DeserializeObject<UserDto>(new SkrAes128(cryptoKey, encodedData).Decode());

        var user = new User(jsonData.Id, jsonData.FirstName, jsonData.LastName, jsonData.Email, jsonData.SubscriptionActive, jsonData.PlanId, jsonData.LastSuccessfulCheckAt);

        return user;
    }

    public override void WriteJson(JsonWriter writer, User value, JsonSerializer serializer)
    {
        // A null User is written as a default User's data, so the output is never a JSON null and
        // reading it back gives a default User.
        if (value == null)
        {
            value = new User();
        }
        // Convert user object to json and encrypt before storing
        var jsonData = JsonConvert.SerializeObject(new UserDto
        {
            Id = value.Id,
            FirstName = value.FirstName,
            LastName = value.LastName,
            Email = value.Email,
            SubscriptionActive = value.SubscriptionActive,
            PlanId = value.PlanId,
            LastSuccessfulCheckAt = value.LastSuccessfulCheckAt
        });
        var encodedData = new SkrAes128(cryptoKey, jsonData).Encode();

        // Write the encrypted data
        var jsonString = Convert.ToBase64String(encodedData);
        writer.WriteValue(jsonString);
    }

    private class UserDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Stored as the string "0" or "1" rather than a JSON boolean.
        /// </summary>
        [JsonProperty("subscription")]
        [JsonConverter(typeof(ZeroOneBooleanConverter))]
        public bool SubscriptionActive { get; set; }
        
        [JsonProperty("plan_id")]
        public string PlanId { get; set; }
        
        /// <summary>
        /// Written as whole Unix seconds, so sub-second precision is lost on a round trip.
        /// </summary>
        [JsonProperty("last_checked")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTimeOffset LastSuccessfulCheckAt { get; set; } = DateTimeOffset.FromUnixTimeSeconds(0);
    }
}
