/*
 * Builds a GranularInterval from a granularity and two dates parsed in UTC, renders each interval
 * as "name start..end" joined by "|", and compares the result with the expected string. The cases
 * show how the period is cut. Weeks step 7 days from the start, and the last interval is cut at
 * the end. Months keep the start's day of month, clamped to the month's length. With None, the
 * whole period becomes one interval named by both dates. An empty or reversed period gives no
 * intervals.
 */
using System;
using System.Globalization;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Availability
{
    /// <summary>
    /// How an availability period is cut into the intervals the availability is reported for.
    /// </summary>
    [UseInvariantCulture]
    public class GranularIntervalTests
    {
        /// <summary>
        /// In the 2023-01-31 month case the steps run Jan 31, Feb 28, Mar 31, so each month is
        /// counted from the original start day rather than from the clamped Feb 28.
        /// </summary>
        [Theory]
        [InlineData("Week", "2023-03-01", "2023-03-18",
            "2023/03/01 2023-03-01..2023-03-08|2023/03/08 2023-03-08..2023-03-15|2023/03/15 2023-03-15..2023-03-18")]
        [InlineData("Week", "2023-03-01", "2023-03-08", "2023/03/01 2023-03-01..2023-03-08")]
        [InlineData("Month", "2023-01-15", "2023-03-01",
            "2023/01/15 2023-01-15..2023-02-15|2023/02/15 2023-02-15..2023-03-01")]
        [InlineData("Month", "2023-01-31", "2023-04-15",
            "2023/01/31 2023-01-31..2023-02-28|2023/02/28 2023-02-28..2023-03-31|2023/03/31 2023-03-31..2023-04-15")]
        [InlineData("None", "2023-03-01", "2023-03-18", "2023/03/01-2023/03/18 2023-03-01..2023-03-18")]
        [InlineData("Week", "2023-03-01", "2023-03-01", "")]
        [InlineData("None", "2023-03-18", "2023-03-01", "")]
        public void SplitsThePeriodFromItsStartAndCutsTheLastIntervalAtTheEnd(string granularity, string start, string end, string expected)
        {
            // DateTime.Parse yields an Unspecified kind, so SpecifyKind marks both dates as UTC.
            var interval = new GranularInterval(
                (AssetAvailabilityGranularity)Enum.Parse(typeof(AssetAvailabilityGranularity), granularity),
                DateTime.SpecifyKind(DateTime.Parse(start, CultureInfo.InvariantCulture), DateTimeKind.Utc),
                DateTime.SpecifyKind(DateTime.Parse(end, CultureInfo.InvariantCulture), DateTimeKind.Utc));

            var actual = string.Join("|", interval.Intervals.Select(i => $"{i.Name} {i.StartDate:yyyy-MM-dd}..{i.EndDate:yyyy-MM-dd}"));

            Assert.Equal(expected, actual);
        }
    }
}
