/*
 * Stores DateTime values as invariant yyyy-MM-dd strings, dropping the time of day, and reads them
 * back leniently.
 */
using System.Globalization;
using Common;
using Newtonsoft.Json;

namespace Dalvator;

public sealed class DateJsonConverter : JsonConverter<DateTime>
{
    private const string DateFormat = "yyyy-MM-dd";

    public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
    {
        writer.WriteValue(value.ToString(DateFormat, CultureInfo.InvariantCulture));
    }

    public override DateTime ReadJson(
        JsonReader reader,
        Type objectType,
        DateTime existingValue,
        bool hasExistingValue,
        JsonSerializer serializer
    )
    {
        // Only that exact format parses; the result has a midnight time and an unspecified kind.
        if (reader.TokenType == JsonToken.String
            && DateTime.TryParseExact((string)reader.Value!, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
        {
            return value;
        }

        // A missing, malformed or non-string value yields the existing value when there is one,
        // else DateTime's default.
        if (!hasExistingValue)
        {
            return default;
        }

        return existingValue;
    }
}
