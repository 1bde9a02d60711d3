using System;
using System.Linq;
using System.Numerics;

namespace AudioVideoCore
{
    /// <summary>
    /// Timestamp of an audio/video frame.
    /// </summary>
    public readonly struct FrameTimestamp :
            IEquatable<FrameTimestamp>,
            IComparable<FrameTimestamp>
    {
        /// <summary>
        /// Value of the timestamp in time base units.
        /// </summary>
        public long Value { get; }

        /// <summary>
        /// Provides how much time is covered by a single unit increment of <see cref="Value"/>.
        /// </summary>
        public long TimeBase { get; }

        /// <summary>
        /// Constructs the timestamp from given <paramref name="value"/> and <paramref name="timeBase"/>.
        /// </summary>
        public FrameTimestamp(long value, long timeBase)
        {
            // A positive base keeps the cross-multiplied comparison in the right order and the
            // division in Rescale defined. Zero or negative throws.
            if (timeBase <= 0)
                throw new ArgumentOutOfRangeException(nameof(timeBase));
            this.Value = value;
            this.TimeBase = timeBase;
        }

        /// <summary>
        /// Compares two timestamps for equality.
        /// </summary>
        /// <remarks>
        /// Two timestamps may differ in time base but still be equal in time: use <see cref="IComparable{AudioVideoCore.FrameTimestamp}"/> to compare timestamps with different base times.
        /// </remarks>
        public bool Equals(FrameTimestamp other)
        {
            // Equality goes by time, not by fields, so 1/2 equals 2/4. The constant GetHashCode
            // keeps such pairs hashing alike.
            return CompareTo(other) == 0;
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is FrameTimestamp other && Equals(other);

        /// <inheritdoc />
        public override int GetHashCode() => 0;

        /// <summary>
        /// Compares two timestamps for equality.
        /// </summary>
        /// <remarks>
        /// Two timestamps may differ in time base but still be equal in time: use <see cref="IComparable{AudioVideoCore.FrameTimestamp}"/> to compare timestamps with different base times.
        /// </remarks>
        public static bool operator ==(FrameTimestamp left, FrameTimestamp right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Compares two timestamps for inequality.
        /// </summary>
        /// <remarks>
        /// Two timestamps may differ in time base but still be equal in time: use <see cref="IComparable{AudioVideoCore.FrameTimestamp}"/> to compare timestamps with different base times.
        /// </remarks>
        public static bool operator !=(FrameTimestamp left, FrameTimestamp right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Compares one timestamp with another.
        /// </summary>
        /// <returns>Returns
        /// <list type="bullet">
        /// <item>Less than zero when this instance is less than <paramref name="other"/>,</item>
        /// <item>Zero when the instances represent the same time, even if their base times are not the same,</item>
        /// <item>Greater than zero when this instance is greater than <paramref name="other"/>.</item>
        /// </list>
        /// </returns>
        public int CompareTo(FrameTimestamp other)
        {
            // With the same base, the raw values compare directly.
            if (this.TimeBase == other.TimeBase)
            {
                return Value.CompareTo(other.Value);
            }
            // Cross-multiplying compares Value/TimeBase without division, and BigInteger keeps the
            // two long products from overflowing. Example: 1/2 against 2/4 gives 1*4 = 2*2, so the
            // result is zero.
            BigInteger left = (BigInteger)Value * (BigInteger)other.TimeBase;
            BigInteger right = (BigInteger)other.Value * (BigInteger)TimeBase;

            return left.CompareTo(right);
        }

        /// <summary>
        /// Compares two timestamps for less-than relation.
        /// </summary>
        /// <returns>True if <paramref name="left"/> is less than <paramref name="right"/>.
        /// "Less than" considers time only and ignores base times, so two timestamps
        /// representing the same time but having different time bases are equal.
        /// </returns>
        public static bool operator <(FrameTimestamp left, FrameTimestamp right)
        {
            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Compares two timestamps for less-than or equal relation.
        /// </summary>
        /// <returns>True if <paramref name="left"/> is less than or equal to <paramref name="right"/>.
        /// "Less than or equal" considers time only and ignores base times, so two timestamps
        /// representing the same time but having different time bases are equal.
        /// </returns>
        public static bool operator <=(FrameTimestamp left, FrameTimestamp right)
        {
            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Compares two timestamps for greater-than relation.
        /// </summary>
        /// <returns>True if <paramref name="left"/> is greater than <paramref name="right"/>.
        /// "Greater than" considers time only and ignores base times, so two timestamps
        /// representing the same time but having different time bases are equal.
        /// </returns>
        public static bool operator >(FrameTimestamp left, FrameTimestamp right)
        {
            return left.CompareTo(right) > 0;
        }

        /// <summary>
        /// Compares two timestamps for greater-than or equal relation.
        /// </summary>
        /// <returns>True if <paramref name="left"/> is greater than or equal to <paramref name="right"/>.
        /// "Greater than or equal" considers time only and ignores base times, so two timestamps
        /// representing the same time but having different time bases are equal.
        /// </returns>
        public static bool operator >=(FrameTimestamp left, FrameTimestamp right)
        {
            return left.CompareTo(right) >= 0;
        }

        /// <summary>
        /// Converts the timestamp to given time base.
        /// </summary>
        /// <returns>The <see cref="Value"/> adjusted to the new <paramref name="timeBase"/>.</returns>
        public long Rescale(long timeBase)
        {
            if (timeBase <= 0)
                throw new ArgumentOutOfRangeException(nameof(timeBase));
            // BigInteger division truncates toward zero: 1/3 rescaled to 1000 gives 333, and -1/3
            // gives -333. A result outside the long range makes the cast throw OverflowException.
            // ToTimeSpan passes 10,000,000, so the time is Value / TimeBase seconds.
            return (long)((BigInteger)Value * (BigInteger)timeBase / (BigInteger)TimeBase);
        }

        /// <summary>
        /// Converts the timestamp duration to <see cref="TimeSpan"/>.
        /// </summary>
        public TimeSpan ToTimeSpan() => new TimeSpan(Rescale(10_000_000));

        /// <inheritdoc />
        public override string ToString() => $"{Value}/{TimeBase}";
    }
}
