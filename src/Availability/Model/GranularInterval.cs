/*
 * Splits a date range into labelled sub-intervals by week, by month or as one piece, and keeps the
 * endpoints as passed through ConvertToUniversalTime for location lookups. Labels become
 * dictionary keys in SystemTimeAlgorithm and sort keys in the facade, so two sub-intervals with
 * the same label would share one entry. An invalid range gives an empty Intervals list instead of
 * an exception, which the batch facade path reports as InvalidTimeSpan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.Shared.Helper;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model
{
    /// <summary>
    /// Object with granularity that exposes the availability and properties list and a start and end date.
    /// </summary>
    internal class GranularInterval
    {        
        private const string DateFormat = "yyyy/MM/dd";
        private const int WeekIncrement = 7;      

        public GranularInterval(AssetAvailabilityGranularity granularity, DateTime startDate, DateTime endDate)
        {
            StartDate = startDate.ConvertToUniversalTime();
            EndDate = endDate.ConvertToUniversalTime();
            // Validation runs before splitting, so an unknown granularity throws only for a valid
            // range.
            Intervals = ValidationUtilities.IsTimespanValid(startDate, endDate) ? 
                ComputeIntervals(granularity, startDate, endDate) : 
                Enumerable.Empty<TimespanInterval>();
        }

        public IEnumerable<TimespanInterval> Intervals { get; }

        public DateTime StartDate { get; }

        public DateTime EndDate { get; }

        private static IEnumerable<TimespanInterval> ComputeIntervals(AssetAvailabilityGranularity granularity, DateTime startDate, DateTime endDate)
        {
            switch (granularity)
            {
                case AssetAvailabilityGranularity.Week:
                    return SplitIntervalBasedOnWeek(startDate, endDate);
                case AssetAvailabilityGranularity.Month:
                    return SplitIntervalBasedOnMonth(startDate, endDate);
                case AssetAvailabilityGranularity.None:
                    return CreateSingleIntervalWithNoGranularity(startDate, endDate);
                default:
                    throw new InvalidOperationException("Asset availability granularity can only be based on WEEK, MONTH or NONE.");
            }
        }

        /// <summary>
        /// Steps forward seven days from the start and cuts the last piece at endDate. A 20-day
        /// range gives pieces of 7, 7 and 6 days, each labelled with its own start. A range whose
        /// start equals its end makes the loop yield no pieces.
        /// </summary>
        private static IEnumerable<TimespanInterval> SplitIntervalBasedOnWeek(DateTime startDate, DateTime endDate)
        {
            var intervals = new List<TimespanInterval>();

            for (var weeklyStart = startDate; weeklyStart < endDate; weeklyStart = weeklyStart.AddDays(WeekIncrement))
            {
                var weekEnd = weeklyStart.AddDays(WeekIncrement);
                if (weekEnd > endDate)
                {
                    weekEnd = endDate;
                }

                var label = GetWeekLabel(weeklyStart);
                var interval = new TimespanInterval(weeklyStart, weekEnd, label);
                intervals.Add(interval);
            }

            return intervals;
        }

        private static string GetWeekLabel(DateTime date)
        {
            return date.ToString(DateFormat);
        }

        /// <summary>
        /// Walks the range like the weekly split, advancing by NextMonth and clipping the last
        /// piece at endDate. Percentages are taken against each piece's own length, so a short
        /// final piece still spans 0 to 100.
        /// </summary>
        private static IEnumerable<TimespanInterval> SplitIntervalBasedOnMonth(DateTime startDate, DateTime endDate)
        {
            var intervals = new List<TimespanInterval>();

            for (var monthlyStart = startDate; monthlyStart < endDate; monthlyStart = monthlyStart.NextMonth())
            {
                var monthEnd = monthlyStart.NextMonth();
                if (monthEnd > endDate)
                {
                    monthEnd = endDate;
                }

                var label = GetMonthLabel(monthlyStart);
                var interval = new TimespanInterval(monthlyStart, monthEnd, label);
                intervals.Add(interval);
            }

            return intervals;
        }

        private static string GetMonthLabel(DateTime date)
        {
            return date.ToString(DateFormat);
        }

        /// <summary>
        /// Returns one piece covering the whole range, labelled with the start and end joined by a
        /// hyphen.
        /// </summary>
        private static IEnumerable<TimespanInterval> CreateSingleIntervalWithNoGranularity(DateTime startDate, DateTime endDate)
        {
            var label = GetNoGranularityLabel(startDate, endDate);
            return new TimespanInterval(startDate, endDate, label).ToEnumerable();           
        }

        private static string GetNoGranularityLabel(DateTime startDate, DateTime endDate)
        {
            return startDate.ToString(DateFormat) + "-" + endDate.ToString(DateFormat);
        }
    }
}
