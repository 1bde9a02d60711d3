/*
 * Parses the string values of one message in order. The constructor checks the count up front and
 * queues the values. Each Read call then dequeues the next value, validates it and throws
 * FormatException on bad text or out-of-range numbers. Callers must read the values in the order
 * they were written. EnsureNoValues handles messages that take no values without creating a
 * reader.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;


namespace VideoModuleContract
{
    public sealed class VideoModuleProtocolReader
    {
        /// <summary>
        /// Values not yet read; each Read method dequeues exactly one, so reading past
        /// expectedCount makes Dequeue throw InvalidOperationException, not FormatException.
        /// </summary>
        private readonly Queue<string> values;

        public VideoModuleProtocolReader(IReadOnlyCollection<string> values, int expectedCount)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }
            // A wrong count is reported as a format error; e.g. expectedCount 3 with two values
            // gives "required 3, received 2".
            if (values.Count != expectedCount)
            {
                throw new FormatException($"Invalid number of values: required {expectedCount}, " +
                    $"received {values.Count}.");
            }
            // Copied into a queue so that values are consumed strictly first to last.
            this.values = new Queue<string>(values);
        }

        public static void EnsureNoValues(IReadOnlyList<string> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }
            if (values.Count != 0)
            {
                throw new FormatException($"Invalid number of values: required 0, received {values.Count}.");
            }
        }

        public string ReadString()
        {
            // No check at all, so empty text passes; use ReadNonEmptyString when a value is
            // required.
            return values.Dequeue();
        }

        public string ReadNonEmptyString(string valueName)
        {
            string s = values.Dequeue();
            if (string.IsNullOrEmpty(s))
            {
                throw new FormatException($"Value of {valueName} must not be null or empty.");
            }
            return s;
        }

        public TEnum ReadEnum<TEnum>(params TEnum[] allowedValues) where TEnum: struct, Enum
        {
            string s = values.Dequeue();
            // Parsing ignores case, so "Start" gives start. Enum.TryParse also accepts numeric
            // text, so "99" would parse; that is why the result must be a defined member, or, when
            // allowedValues is given, one of them. For example, ReadEnum(ScreenCaptureApi.GDI,
            // ScreenCaptureApi.DDA) rejects "wgc".
            if (!Enum.TryParse(s, ignoreCase: true, out TEnum result) ||
                (allowedValues.Length > 0 ? Array.IndexOf(allowedValues, result) < 0 : !Enum.IsDefined(typeof(TEnum), result)))
            {
                throw new FormatException($"Invalid value of {typeof(TEnum).Name}: {s}.");
            }
            return result;
        }

        public int ReadInt32(string valueName, int minInclusive, int maxInclusive)
        {
            string s = values.Dequeue();
            // Both bounds are inclusive, and a parse failure and a range failure give the same
            // message.
            if (!TryParseInt32(s, out int value) || (value < minInclusive) || (value > maxInclusive))
            {
                throw new FormatException($"Invalid value of {valueName}: {s}.");
            }
            return value;
        }

        public float ReadSingle(string valueName, float minInclusive, float maxInclusive)
        {
            string s = values.Dequeue();
            // Invariant culture means "0.5" parses the same under every locale; NumberStyles.Float
            // also accepts exponents such as "1e-3".
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ||
                (value < minInclusive) || (value > maxInclusive))
            {
                throw new FormatException($"Invalid value of {valueName}: {s}.");
            }
            return value;
        }

        public TimeSpan ReadTimeSpan(string valueName)
        {
            string s = values.Dequeue();
            // Negative spans are rejected, so "00:00:00" is the smallest value accepted.
            if (!TimeSpan.TryParse(s, CultureInfo.InvariantCulture, out TimeSpan value) || (value < TimeSpan.Zero))
            {
                throw new FormatException($"Invalid value of {valueName}: {s}.");
            }
            return value;
        }

        public bool ReadFlag(string flagName)
        {
            string s = values.Dequeue();
            // Only the integers 0 and 1 pass, matching FormatFlag; "true" or "2" throw.
            if (!TryParseInt32(s, out int value) || (value < 0) || (value > 1))
            {
                throw new FormatException($"Invalid value of {flagName} flag: {s}.");
            }
            return value == 1;
        }

        public Rectangle ReadRectangle(string valueName)
        {
            string s = values.Dequeue();
            string[] items = s.Split(',');
            // Needs exactly four comma-separated integers, with width and height above zero;
            // "0,0,0,10" fails on its width.
            if ((items.Length != 4) ||
                !TryParseInt32(items[0], out int x) ||
                !TryParseInt32(items[1], out int y) ||
                !TryParseInt32(items[2], out int width) ||
                !TryParseInt32(items[3], out int height) ||
                (width <= 0) || (height <= 0))
            {
                throw new FormatException($"Invalid format of {valueName} coordinates: {s}.");
            }
            return new Rectangle(x, y, width, height);
        }

        private static bool TryParseInt32(string value, out int result)
        {
            // Shared integer parse: invariant culture, and NumberStyles.Integer allows a leading
            // sign and surrounding whitespace but no thousands separators.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }
    }
}
