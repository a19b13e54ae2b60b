/*
 * Answers date and validity questions about calibration history entries through extension methods.
 * The newer-than-latest check fetches the asset's latest entry of the same calibration type from
 * the data store and hands it to the pairwise comparison. That comparison looks at both dates
 * truncated to whole seconds in UTC. The validity check applies only to external calibrations: the
 * interval must lie in a fixed range, and the next date must follow from it exactly.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal static class CalibrationHistoryEntryHelper
    {
        private const int MinimumRecommendedCalibrationInterval = 1;
        private const int MaximumRecommendedCalibrationInterval = 120;

        public static bool IsCalibrationDateNewerThanLatestCalibration(
            this CalibrationHistoryEntry entry, ICalibrationHistoryDataStore calibrationHistoryDataStore)
        {
            if (entry == null)
            {
                return false;
            }

            var latestCalibrationEntry =
                calibrationHistoryDataStore
                    .GetLatestCalibrationEntryForAsset(entry.AssetIdentifier, entry.CalibrationType);

            // An asset with no earlier entry of this calibration type counts as newer, so a first
            // calibration is accepted.
            if (latestCalibrationEntry == null)
            {
                return true;
            }

            return entry.IsExistingCalibrationDateNewer(latestCalibrationEntry);
        }

        public static bool IsExistingCalibrationDateNewer(
            this CalibrationHistoryEntry entry, CalibrationHistoryEntry otherEntry)
        {
            if (entry == null)
            {
                return false;
            }

            if (otherEntry == null)
            {
                return true;
            }

            // The comparison is strict, so two dates within the same second are not newer than
            // each other.
            return entry.CalibrationDate.TruncateToSecondsInUtc() > otherEntry.CalibrationDate.TruncateToSecondsInUtc();
        }

        public static bool IsRecommendedIntervalAndNextDateForExternalCalibrationValid(
            this CalibrationHistoryEntry calibrationEntry)
        {
            // Other calibration types skip both checks and always pass; the entry is dereferenced
            // directly, so callers must pass a non-null one.
            if (calibrationEntry.CalibrationType == CalibrationTypeEntry.ExternalCalibration)
            {
                if (!IsRecommendedIntervalValid(calibrationEntry.RecommendedInterval))
                {
                    return false;
                }

                if (!IsNextRecommendedDateValid(calibrationEntry.CalibrationDate,
                    calibrationEntry.RecommendedInterval, calibrationEntry.NextRecommendedDate))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsRecommendedIntervalValid(int recommendedInterval)
        {
            return recommendedInterval >= MinimumRecommendedCalibrationInterval &&
                   recommendedInterval <= MaximumRecommendedCalibrationInterval;
        }

        private static bool IsNextRecommendedDateValid(
            DateTime lastCalibrationDate, int recommendedInterval, DateTime nextCalibrationDate)
        {
            // The test is exact equality, time of day included. For a calibration on the 31st of a
            // month followed by a 30-day month, interval 1 needs a next date on the 30th, because
            // AddMonths clamps to the month's last day.
            return lastCalibrationDate.AddMonths(recommendedInterval) == nextCalibrationDate;
        }
    }
}
