/*
 * Builds a location history for one asset and runs SystemTimeAlgorithm.Compute over weekly
 * intervals. The result maps each system name, and the NotPresentInAnySystem key, to the
 * percentage of each interval the asset spent there. That mapping is then fed to the
 * AssetWithAvailabilityDataModel builder to check its per-system totals. A last test checks that
 * AssetAvailabilityModel compares by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Availability
{
    /// <summary>
    /// How an asset's location history is turned into the share of each interval it spent in each
    /// system, and into the totals the comparison of assets reports.
    /// </summary>
    public class SystemTimeAlgorithmTests
    {
        /// <summary>
        /// Number of decimal places the double comparisons use, because shares such as 200/7 are
        /// not exact.
        /// </summary>
        private const int Precision = 9;

        /// <summary>
        /// Midnight UTC on the given day of March 2023, unless an hour is given.
        /// </summary>
        private static DateTime March(int day, int hour = 0)
        {
            return new DateTime(2023, 3, day, hour, 0, 0, DateTimeKind.Utc);
        }

        private static LocationHistoryEntry Location(DateTime createdDate, string systemName, ConnectionState connection, IsPresentStatus presence)
        {
            return LocationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier("7;A1;NI;1")
                .WithSystemName(systemName)
                .WithState(new AssetStateEntry(connection, presence))
                .WithCreatedDate(createdDate)
                .Build();
        }

        [Fact]
        public void SplitsTimeBetweenSystemsByMovesAndCountsTimeInAnInactiveLocationAsInNoSystem()
        {
            var locations = new List<LocationHistoryEntry>
            {
                // The last location before the period says where the asset was at its start.
                Location(new DateTime(2023, 2, 20, 0, 0, 0, DateTimeKind.Utc), "SysA", ConnectionState.Connected, IsPresentStatus.Present),
                Location(March(3), "SysA", ConnectionState.Disconnected, IsPresentStatus.Present),
                Location(March(4), "SysB", ConnectionState.Connected, IsPresentStatus.Present),
                Location(March(20), "SysC", ConnectionState.Connected, IsPresentStatus.Present),
            };
            // Two weeks, Mar 1–8 and Mar 8–15, each 7 days long.
            var weeks = new GranularInterval(AssetAvailabilityGranularity.Week, March(1), March(15));

            var availability = SystemTimeAlgorithm.Compute(locations, weeks);

            // SysC appears as a key even though it takes no time, so every system in the history
            // gets an entry.
            Assert.Equal(new[] { SystemTimeAlgorithm.NotPresentInAnySystem, "SysA", "SysB", "SysC" }, availability.Keys.OrderBy(k => k));
            var firstWeek = weeks.Intervals.First().Name;
            var secondWeek = weeks.Intervals.Last().Name;
            // First week traced: SysA is connected from Feb 20 until Mar 3, which gives 2 of 7
            // days, or 200/7 %. Disconnected from Mar 3 to Mar 4 counts as no system, giving 100/7
            // %. SysB from Mar 4 to Mar 8 gives 4 days, or 400/7 %.
            Assert.Equal(200.0 / 7, availability["SysA"][firstWeek], Precision);
            Assert.Equal(100.0 / 7, availability[SystemTimeAlgorithm.NotPresentInAnySystem][firstWeek], Precision);
            Assert.Equal(400.0 / 7, availability["SysB"][firstWeek], Precision);
            Assert.Equal(0, availability["SysA"][secondWeek], Precision);
            Assert.Equal(100, availability["SysB"][secondWeek], Precision);
            // A move after the period's end takes none of its time.
            Assert.Equal(0, availability["SysC"][firstWeek] + availability["SysC"][secondWeek], Precision);

            var totals = new AssetWithAvailabilityDataModel.Builder()
                .WithAssetIdentifier("7;A1;NI;1")
                .WithAvailabilityMapping(availability)
                .Build()
                .AvailabilityData
                .ToDictionary(a => a.Key, a => a.Value);

            // The totals leave out NotPresentInAnySystem and add each system's percentages over
            // the intervals instead of averaging them, so SysB's total is 100 + 400/7.
            Assert.Equal(new[] { "SysA", "SysB", "SysC" }, totals.Keys.OrderBy(k => k));
            Assert.Equal(200.0 / 7, totals["SysA"], Precision);
            Assert.Equal(100 + 400.0 / 7, totals["SysB"], Precision);
        }

        [Fact]
        public void CountsTheTimeBeforeTheFirstKnownLocationAsInNoSystem()
        {
            // The only entry is at Mar 4, 12:00. Of the 7 days from Mar 1 to Mar 8, the 3.5 days
            // before it count as no system (50 %) and the 3.5 days after it count as SysA (50 %).
            var locations = new[] { Location(March(4, 12), "SysA", ConnectionState.Connected, IsPresentStatus.Present) };
            var week = new GranularInterval(AssetAvailabilityGranularity.Week, March(1), March(8));

            var availability = SystemTimeAlgorithm.Compute(locations, week);

            var name = week.Intervals.Single().Name;
            Assert.Equal(50, availability[SystemTimeAlgorithm.NotPresentInAnySystem][name], Precision);
            Assert.Equal(50, availability["SysA"][name], Precision);
        }

        [Fact]
        public void AvailabilityModelsBuiltApartFromTheSameEntriesAreEqual()
        {
            // Each call builds a new model, so the equality and hash code checks below test value
            // equality rather than reference equality.
            AssetAvailabilityModel Model() => new AssetAvailabilityModel("SysA", new[] { new AssetTimespanAvailability("2023/03/01", 50) });

            Assert.Equal(Model(), Model());
            Assert.Equal(Model().GetHashCode(), Model().GetHashCode());
        }
    }
}
