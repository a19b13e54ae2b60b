using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability
{
    /// <summary>
    /// Walks an asset's chronologically ordered location history across consecutive intervals and
    /// attributes each slice of time to the system the asset was in.
    /// </summary>
    internal class SystemTimeAlgorithm
    {
        /// <summary>
        /// Key for time during which the asset was in no active system.
        /// </summary>
        internal static readonly string NotPresentInAnySystem = string.Empty;

        private readonly IEnumerable<LocationHistoryEntry> _locations;
        private readonly IEnumerable<TimespanInterval> _intervals;
        private readonly Dictionary<string, Dictionary<string, double>> _availability;

        private SystemTimeAlgorithm(IEnumerable<LocationHistoryEntry> locations, IEnumerable<TimespanInterval> intervals)
        {
            _locations = locations;
            _intervals = intervals;

            // Every system that appears in the history gets a row, even if it has zero time in
            // every interval.
            var systemNames = _locations.Select(l => l.SystemName).Distinct();

            _availability = CreateAvailability(systemNames, _intervals);
        }

        /// <summary>
        /// Computes the availability of an asset based on its location history.
        /// </summary>
        /// <param name="locations"> The locations that represent a location history of an asset. </param>
        /// <param name="granularIntervals"> The time intervals on which the asset will be evaluated. </param>
        /// <returns> 
        /// For each system, a Dictionary containing the time intervals and the percentage of each
        /// time interval that the asset was inside the particular system.
        /// </returns>
        public static Dictionary<string, Dictionary<string, double>> Compute(IEnumerable<LocationHistoryEntry> locations, GranularInterval granularIntervals)
        {
            return Compute(locations, granularIntervals.Intervals);
        }

        /// <summary>
        /// Computes the availability of an asset based on its location history.
        /// </summary>
        /// <param name="locations"> The locations that represent a location history of an asset. </param>
        /// <param name="intervals"> The time intervals on which the asset will be evaluated. </param>
        /// <returns> 
        /// For each system, a Dictionary containing the time intervals and the percentage of each
        /// time interval that the asset was inside the particular system.
        /// </returns>
        internal static Dictionary<string, Dictionary<string, double>> Compute(IEnumerable<LocationHistoryEntry> locations, IEnumerable<TimespanInterval> intervals)
        {
            var machine = new SystemTimeAlgorithm(locations, intervals);
            return machine.ComputeAvailability();
        }

        private static Dictionary<string, Dictionary<string, double>> CreateAvailability(IEnumerable<string> systemNames, IEnumerable<TimespanInterval> granularDateIntervals)
        {
            var allSystemNamesIncludingUnknown = GetAllSystemNamesIncludingUnknown(systemNames);
            var intervalDictionary = GetIntervalDictionary(granularDateIntervals);

            var result = new Dictionary<string, Dictionary<string, double>>();
            foreach (var systemName in allSystemNamesIncludingUnknown)
            {
                // Each system gets its own copy, so adding to one system's totals never changes
                // another's.
                result[systemName] = new Dictionary<string, double>(intervalDictionary);
            }

            return result;
        }

        private static IEnumerable<string> GetAllSystemNamesIncludingUnknown(IEnumerable<string> systemNames)
        {
            // The current time system is initialized to NotPresentInAnySystem so we need to record it also. 
            return new List<string>(systemNames) { NotPresentInAnySystem };
        }

        private static Dictionary<string, double> GetIntervalDictionary(IEnumerable<TimespanInterval> granularDateIntervals)
        {
            var intervalDictionary = new Dictionary<string, double>();
            foreach (var interval in granularDateIntervals)
            {
                intervalDictionary[interval.Name] = 0.0;
            }

            return intervalDictionary;
        }

        /// <summary>
        /// The system in effect at the end of one interval carries over as the starting system of
        /// the next.
        /// </summary>
        private Dictionary<string, Dictionary<string, double>> ComputeAvailability()
        {
            var currentSystemName = NotPresentInAnySystem;
            foreach (var interval in _intervals)
            {
                currentSystemName = ComputeAvailabilityInTimespan(currentSystemName, interval);
            }

            return _availability;
        }

        internal string ComputeAvailabilityInTimespan(string currentSystemName, TimespanInterval timespanInterval)
        {
            var intervalStart = timespanInterval.StartDate;
            var intervalEnd = timespanInterval.EndDate;
            var intervalName = timespanInterval.Name;

            // Entries created before or at the interval start only update the current system; time
            // is counted only from the interval start onward.
            foreach (var location in _locations)
            {
                if (location.CreatedDate > intervalStart)
                {
                    // Ensures a move after the interval end does not count time past the end.
                    var actualEnd = Min(location.CreatedDate, intervalEnd);

                    var subIntervalPercentage = ComputeSubIntervalPercentageBasedOnInterval(intervalStart, actualEnd, timespanInterval);
                    _availability[currentSystemName][intervalName] += subIntervalPercentage;
                    intervalStart = location.CreatedDate;

                    if (intervalStart > intervalEnd)
                    {
                        break;
                    }
                }

                // An inactive location moves the asset into the not-present bucket rather than
                // into its system.
                currentSystemName = SystemsManagementHelper.IsLocationActive(location) ? location.SystemName : NotPresentInAnySystem;
            }

            // Counts the remainder of the interval up to its end for the last known system.
            if (intervalStart < intervalEnd)
            {
                var subIntervalPercentage = ComputeSubIntervalPercentageBasedOnInterval(intervalStart, intervalEnd, timespanInterval);
                _availability[currentSystemName][intervalName] += subIntervalPercentage;
            }

            return currentSystemName;
        }

        private static DateTime Min(DateTime left, DateTime right)
        {
            return left < right ? left : right;
        }

        /// <summary>
        /// Share of the interval covered by the start-to-end slice, as a percentage. Example: 2
        /// days out of a 7-day week gives 200 / 7 ≈ 28.57.
        /// </summary>
        private static double ComputeSubIntervalPercentageBasedOnInterval(DateTime start, DateTime end, TimespanInterval interval)
        {
            var numerator = end.Ticks - start.Ticks;
            var denominator = interval.EndDate.Ticks - interval.StartDate.Ticks;
            const int multiplier = 100;

            // Multiplying before the division keeps the tick counts as long values until the final
            // division in double.
            return (numerator * multiplier) / (double)denominator;
        }
    }
}
