/*
 * Date helpers for UTC/local conversion, whole-second truncation and month stepping, plus a codec
 * between DateTime and text of four space-separated hex 32-bit words. The first two words hold a
 * 64-bit fraction of a second and the last two a 64-bit seconds count, each low word first; the
 * parser and the formatter use the same order.
 */
using System;
using System.Globalization;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal static class DateTimeExtensions
    {
        /// <summary>
        /// Ticks below one second are dropped; an Unspecified input is treated as local by
        /// ToUniversalTime, unlike in ConvertToUniversalTime below.
        /// </summary>
        public static DateTime TruncateToSecondsInUtc(this DateTime dateTime)
        {
            dateTime = dateTime.ToUniversalTime();
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, DateTimeKind.Utc);
        }

        public static DateTime ConvertToUniversalTime(this DateTime date)
        {
            switch (date.Kind)
            {
                case DateTimeKind.Utc:
                    return date;
                case DateTimeKind.Local:
                    return date.ToUniversalTime();
                // Unspecified values are relabelled as UTC with the clock reading unchanged, not
                // shifted.
                default:
                    return DateTime.SpecifyKind(date, DateTimeKind.Utc);
            }
        }

        public static DateTime ConvertToLocalTime(this DateTime date)
        {
            switch (date.Kind)
            {
                case DateTimeKind.Utc:
                    return date.ToLocalTime();
                case DateTimeKind.Local:
                    return date;
                default:
                    return DateTime.SpecifyKind(date, DateTimeKind.Local);
            }
        }

        /// <summary>
        /// Month-end dates stay at month end: 30 Apr goes to 1 May, then 1 Jun, then 31 May, where
        /// AddMonths alone gives 30 May; other days use AddMonths, which clamps 30 Jan to
        /// February's last day.
        /// </summary>
        public static DateTime NextMonth(this DateTime date)
        {
            if (date.Day != DateTime.DaysInMonth(date.Year, date.Month))
            {
                return date.AddMonths(1);

            }

            var nextMonthDate = date.AddDays(1);
            nextMonthDate = nextMonthDate.AddMonths(1);
            return nextMonthDate.AddDays(-1);
        }
    }
    internal class DateTimeUtilities
    {
        public static readonly string RoundTripDateTimeFormat = "o";
        static readonly ulong OffsetBetween0001And1904 = 18446744013656799616UL;
        static readonly ulong TicksConversionUnit = 10000000UL;

        public static readonly DateTime MinimumValidCalibrationDate = new DateTime(1976,1,1);
        internal static DateTime SysApiSerializedStringToDateTime(string dateTimeString)
        {
            try
            {
                var substrings = dateTimeString.Split(' ');
                // Word order is [0] low fraction, [1] high fraction, [2] low seconds, [3] high
                // seconds; fewer than four parts or non-hex text throw, since only
                // ArgumentOutOfRangeException is caught.
                var lastUint = UInt32.Parse(substrings[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var secondToLastUint = UInt32.Parse(substrings[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var thirdToLastUint = UInt32.Parse(substrings[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var fourthToLastUint = UInt32.Parse(substrings[3], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                UInt64 sysApiSeconds = (((UInt64)fourthToLastUint) << 32) | thirdToLastUint;
                UInt64 secondsSince0001 = sysApiSeconds - OffsetBetween0001And1904;
                UInt64 unitsSinceLastSecond = (((UInt64) secondToLastUint) << 32) | lastUint;
                // The 64-bit fraction scaled by 2^-64 gives seconds in [0, 1): for example the
                // words "0 80000000" give 2^63, so 0.5 s, or 5,000,000 ticks.
                double subSecondOffset = Math.Pow(2, -64) * unitsSinceLastSecond;
                return new DateTime((long)(secondsSince0001 * TicksConversionUnit) + (long)(subSecondOffset * TicksConversionUnit), DateTimeKind.Utc);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // Reached when the computed ticks fall outside DateTime's range; the result is
            // DateTime.MinValue with Kind Unspecified.
            return new DateTime();
        }

        internal static string DateTimeToSerializedSysApiString(DateTime dateTime)
        {
            // Ticks are read without regard to Kind, so the caller decides which clock the text
            // encodes.
            var ticksSince0001 = dateTime.Ticks;
            // The remainder is taken from these whole seconds next.
            UInt64 secondsSince0001 = (UInt64)ticksSince0001 / TicksConversionUnit;
            UInt64 sysApiSeconds = secondsSince0001 + OffsetBetween0001And1904;
            double remainderInSeconds = ((double)(ticksSince0001 - (long)(secondsSince0001 * TicksConversionUnit)) / TicksConversionUnit);
            // The remainder is under one second, so the product fits in 64 bits.
            UInt64 sysApiSecondFraction = (UInt64)(Math.Pow(2, 64) * remainderInSeconds);
            var sysApiTimeParts = new UInt32[]
            { 
                (UInt32)sysApiSecondFraction,
                (UInt32)(sysApiSecondFraction >> 32),
                (UInt32)sysApiSeconds,
                (UInt32)(sysApiSeconds >> 32),
            };
            return string.Format("{0:X} {1:X} {2:X} {3:X}", sysApiTimeParts[0], sysApiTimeParts[1], sysApiTimeParts[2], sysApiTimeParts[3]);

        }
    }
}
