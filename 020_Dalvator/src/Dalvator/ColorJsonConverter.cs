/*
 * Serializes a WPF Color as one integer, with red in the low byte, green in the next byte and blue
 * in the third, and reads that integer back; alpha is not stored.
 */
using System.Globalization;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Dalvator;

public class ColorJsonConverter : JsonConverter<Color>
{
    public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
    {
        // Example: R=0x12, G=0x34, B=0x56 packs to 0x563412.
        var intValue = (value.B << 16) | (value.G << 8) | value.R;
        writer.WriteValue(intValue);
    }

    public override Color ReadJson(
        JsonReader reader,
        Type objectType,
        Color existingValue,
        bool hasExistingValue,
        JsonSerializer serializer
    )
    {
        if (reader.TokenType == JsonToken.Integer)
        {
            var intValue = Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
            // Unpacks in the same byte order; FromRgb yields an opaque color, so any saved
            // transparency is lost.
            return Color.FromRgb((byte)(intValue & 0xFF), (byte)((intValue >> 8) & 0xFF), (byte)((intValue >> 16) & 0xFF));
        }

        // Any non-integer token, including null, reads as black.
        return Colors.Black;
    }
}
