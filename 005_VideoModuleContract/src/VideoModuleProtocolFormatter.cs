/*
 * Turns typed values into culture-independent strings, one method per VideoModuleProtocolReader
 * read method. Numbers come out the same on every machine, whatever its local decimal or list
 * separators.
 */
using System;
using System.Drawing;
using System.Globalization;


namespace VideoModuleContract
{
    public static class VideoModuleProtocolFormatter
    {
        public static string FormatEnum<TEnum>(TEnum value) where TEnum: struct, Enum
        {
            return value.ToString();
        }

        public static string FormatInt32(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string FormatSingle(float value)
        {
            // Up to six decimals, with trailing zeros dropped: 1.5f gives "1.5" and 2f gives "2".
            return value.ToString("0.######", CultureInfo.InvariantCulture);
        }

        public static string FormatTimeSpan(TimeSpan value)
        {
            // "c" is the invariant constant format, so 1 h 2 min 3 s gives "01:02:03", which
            // ReadTimeSpan parses back.
            return value.ToString("c");
        }

        public static string FormatFlag(bool value)
        {
            return value ? "1" : "0";
        }

        public static string FormatRectangle(Rectangle value)
        {
            // Left,Top,Width,Height, e.g. "10,20,640,480", the layout ReadRectangle splits on
            // commas.
            return string.Join(",", new string[]
            {
                FormatInt32(value.Left),
                FormatInt32(value.Top),
                FormatInt32(value.Width),
                FormatInt32(value.Height)
            });
        }
    }
}
