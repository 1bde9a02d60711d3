/*
 * Converts enum and nullable enum values to and from JSON without throwing on unknown input. Names
 * match case-insensitively and integers are accepted only when defined. Anything else falls back
 * to the configured default, or to null for nullable targets.
 */
using Newtonsoft.Json;

namespace Dalvator;

public class SafeStringEnumConverter : JsonConverter
{
    /// <summary>
    /// The numeric value used for unrecognized input on non-nullable enums; it is 0 when the
    /// parameterless constructor is used.
    /// </summary>
    private readonly int defaultValue;

    public SafeStringEnumConverter() { }

    public SafeStringEnumConverter(int defaultValue)
    {
        this.defaultValue = defaultValue;
    }

    public override bool CanConvert(Type objectType)
    {
        return (IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType)!.IsEnum;
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var isNullable = IsNullableType(objectType);
        var enumType = isNullable
            ? Nullable.GetUnderlyingType(objectType)!
            : objectType;
        var enumNames = Enum.GetNames(enumType);

        if (reader.TokenType == JsonToken.String)
        {
            var enumText = reader.Value!.ToString()!;
            if (!string.IsNullOrEmpty(enumText))
            {
                // Example: for an enum with Low and High, both high and HIGH read as High.
                var matchedName = enumNames
                    .Where(n => string.Equals(n, enumText, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
                if (matchedName != null)
                {
                    return Enum.Parse(enumType, matchedName);
                }
            }
        }
        else if (reader.TokenType == JsonToken.Integer)
        {
            var enumCode = Convert.ToInt32(reader.Value);
            var values = (int[])Enum.GetValues(enumType);
            // Undefined numbers are rejected here, so 5 for that enum falls through to the
            // default.
            if (values.Contains(enumCode))
            {
                return Enum.Parse(enumType, enumCode.ToString());
            }
        }

        // The default is parsed from its number, so it need not be a defined member.
        return !isNullable ? Enum.Parse(enumType, defaultValue.ToString()) : null;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // Writes the enum's ToString text, normally the member name.
        writer.WriteValue(value!.ToString());
    }

    private bool IsNullableType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
}
