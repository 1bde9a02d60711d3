/*
 * Stores a FileNameTemplate as its template text and rebuilds it through the validating
 * constructor.
 */
using Newtonsoft.Json;

namespace Dalvator;

public class FileNameTemplateJsonConverter : JsonConverter<FileNameTemplate>
{
    public override void WriteJson(JsonWriter writer, FileNameTemplate value, JsonSerializer serializer)
    {
        // A null template is refused rather than written as JSON null.
        if (value == null)
        {
            throw new JsonSerializationException("Value is null.");
        }

        writer.WriteValue(value.ToString());
    }

    public override FileNameTemplate ReadJson(
        JsonReader reader,
        Type objectType,
        FileNameTemplate existingValue,
        bool hasExistingValue,
        JsonSerializer serializer
    )
    {
        if (reader.TokenType == JsonToken.String)
        {
            // Constructor validation applies, so an empty or invalid template in the JSON throws
            // the template exceptions instead of a JSON exception.
            return new FileNameTemplate((string)reader.Value!);
        }

        // Any other token, including null, is an error.
        throw new JsonSerializationException("Expected string value.");
    }
}
