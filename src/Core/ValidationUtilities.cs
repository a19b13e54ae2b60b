/*
 * Boolean checks for asset identifiers, keywords, time spans, metadata pairs and next recommended
 * calibration dates; none of them throw for null strings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal static class ValidationUtilities
    {
        /// <summary>
        /// Allows digits, ASCII letters, space and , ; _ : ? &amp; = % @ + $ # -, with at least one
        /// character, so "PXI-1_A" matches but "a.b" or "a/b" does not.
        /// </summary>
        private const string AlphanumericStringRegexPattern = @"^[0-9a-zA-Z ,;_:?&=%@+$#-]+$";

        public static bool IsAssetIdValid(string assetId)
        {
            var alphanumericRegex = new Regex(AlphanumericStringRegexPattern);

            return !string.IsNullOrEmpty(assetId) && alphanumericRegex.IsMatch(assetId);
        }

        public static bool IsKeywordValid(string keyword)
        {
            return !string.IsNullOrEmpty(keyword);
        }

        public static bool IsTimespanValid(DateTime startDate, DateTime endDate)
        {
            // Start must be strictly earlier; equal dates fail, and Compare looks at ticks only,
            // not Kind.
            return DateTime.Compare(startDate, endDate) < 0;
        }

        public static bool IsMetadataPropertyValid(KeyValuePair<string, string> metadataProperty)
        {
            // The key must be non-empty, but an empty value is accepted; only a null value fails.
            return IsValidPropertyKey(metadataProperty.Key) &&
                   IsValidPropertyValue(metadataProperty.Value);
        }

        private static bool IsValidPropertyKey(string propertyKey)
        {
            return !string.IsNullOrEmpty(propertyKey);
        }

        private static bool IsValidPropertyValue(string propertyValue)
        {
            return propertyValue != null;
        }

        public static bool IsNextRecommendedCalibrationDateValid(DateTime externalCalibrationDate, int externalCalibrationRecommendedInterval, DateTime externalCalibrationNextRecommendedDate)
        {
            var expectedNextRecommendedDate =
                externalCalibrationDate.AddMonths(externalCalibrationRecommendedInterval);

            // Only the date parts are compared, so time of day never matters.
            if (externalCalibrationNextRecommendedDate.Date == expectedNextRecommendedDate.Date)
            {
                return true;
            }

            // AddMonths(12) from 28 Feb 2020 gives 28 Feb 2021, but 1 Mar would be a natural
            // answer when counting the day after 28 Feb; adding a day here accepts 1 Mar 2021
            // too.
            if (Is28FebruaryInLeapYear(externalCalibrationDate) && (externalCalibrationRecommendedInterval % 12 == 0))
            {
                // The fallback applies only to whole-year intervals, e.g. 24 months from 28 Feb
                // 2020 also accepts 1 Mar 2022.
                expectedNextRecommendedDate = expectedNextRecommendedDate.AddDays(1);

                return externalCalibrationNextRecommendedDate.Date == expectedNextRecommendedDate.Date;
            }

            return false;
        }

        private static bool Is28FebruaryInLeapYear(DateTime date)
        {
            // A 29-day February is the leap-year test; 28 Feb 2021 returns false.
            return date.Month == 2 && date.Day == 28 && DateTime.DaysInMonth(date.Year, 2) == 29;
        }
    }
}
