/*
 * Maps a bool to the JSON strings "0" and "1" and back.
 */
using System;
using Newtonsoft.Json;

namespace Dalvator;
public sealed class ZeroOneBooleanConverter : JsonConverter<bool>
{
    public override bool ReadJson(JsonReader reader, Type objectType, bool existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        // Only string tokens are accepted, so a bare number 1 or a JSON true fails here rather
        // than being converted.
        if (reader.TokenType != JsonToken.String)
            throw new JsonSerializationException($"Expected string token, got {reader.TokenType}.");
        var value = (string?)reader.Value;
        if (value == "0") return false;
        if (value == "1") return true;
        // Anything else, including null, "true" or " 1", throws.
        throw new JsonSerializationException($"Expected \"0\" or \"1\", got \"{value}\".");
    }
    
    public override void WriteJson(JsonWriter writer, bool value, JsonSerializer serializer)
    {
        writer.WriteValue(value ? "1" : "0");
    }
}
