/*
 * Calls the static predicates of ValidationUtilities directly with rows of data, without starting
 * the service. Asset ids, keywords, metadata pairs, time spans and next recommended calibration
 * dates are each checked for which inputs pass and which fail. Dates come from a fixed text
 * format, so every row reads the same on any machine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Core
{
    /// <summary>
    /// The checks the service applies to asset ids, metadata, time spans and recorded calibrations
    /// before it touches the store.
    /// </summary>
    public class ValidationUtilitiesTests
    {
        /// <summary>
        /// ParseExact with the invariant culture accepts only this exact shape and yields
        /// DateTimeKind.Unspecified; a row in any other shape throws before the predicate is
        /// reached.
        /// </summary>
        private static DateTime Date(string value)
        {
            return DateTime.ParseExact(value, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Semicolons, spaces, hyphens and the punctuation in the third row pass; a slash, a dot,
        /// an accented letter, an empty string and null fail.
        /// </summary>
        [Theory]
        [InlineData("7;A1;X;2", true)]
        [InlineData("PXIe-4139 01A2B3C4;NI;1", true)]
        [InlineData("a,b;c_d:e?f&g=h%i@j+k$l#m-n", true)]
        [InlineData("model/serial", false)]
        [InlineData("model.serial", false)]
        [InlineData("modèle", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsAssetIdValid_AcceptsOnlyLettersDigitsSpaceAndTheListedPunctuation(string assetId, bool expected)
        {
            Assert.Equal(expected, ValidationUtilities.IsAssetIdValid(assetId));
        }

        [Theory]
        [InlineData("calibrated", true)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsKeywordValid_RejectsOnlyMissingKeywords(string keyword, bool expected)
        {
            Assert.Equal(expected, ValidationUtilities.IsKeywordValid(keyword));
        }

        /// <summary>
        /// The key must be non-empty, while the value may be empty but not null.
        /// </summary>
        [Theory]
        [InlineData("Lab", "Austin", true)]
        [InlineData("Lab", "", true)]
        [InlineData("Lab", null, false)]
        [InlineData("", "Austin", false)]
        [InlineData(null, "Austin", false)]
        public void IsMetadataPropertyValid_NeedsAKeyAndAValueThatMayBeEmpty(string key, string value, bool expected)
        {
            Assert.Equal(expected, ValidationUtilities.IsMetadataPropertyValid(new KeyValuePair<string, string>(key, value)));
        }

        /// <summary>
        /// Equal instants fail, and one minute between them is enough to pass.
        /// </summary>
        [Theory]
        [InlineData("2023-03-01 00:00", "2023-03-01 00:01", true)]
        [InlineData("2023-03-01 00:00", "2023-03-01 00:00", false)]
        [InlineData("2023-03-02 00:00", "2023-03-01 00:00", false)]
        public void IsTimespanValid_RequiresTheStartStrictlyBeforeTheEnd(string start, string end, bool expected)
        {
            Assert.Equal(expected, ValidationUtilities.IsTimespanValid(Date(start), Date(end)));
        }

        /// <summary>
        /// For 2020-01-15 09:00 plus 12 months, the next date passes on 2021-01-15 at 00:00 or
        /// 23:59 but not a day before or after, so only the day counts. 2020-01-31 plus one month
        /// passes on 2020-02-29. From 2020-02-28, a next date one day late passes after 12 and 24
        /// months (2021-03-01, 2022-03-01), but not after 6 months (2020-08-29). Rows starting
        /// 2019-02-28 and 2020-02-29 also reject one day late.
        /// </summary>
        [Theory]
        [InlineData("2020-01-15 09:00", 12, "2021-01-15 00:00", true)]
        [InlineData("2020-01-15 09:00", 12, "2021-01-15 23:59", true)]
        [InlineData("2020-01-15 09:00", 12, "2021-01-16 00:00", false)]
        [InlineData("2020-01-15 09:00", 12, "2021-01-14 00:00", false)]
        [InlineData("2020-01-31 00:00", 1, "2020-02-29 00:00", true)]
        [InlineData("2020-02-28 00:00", 12, "2021-02-28 00:00", true)]
        [InlineData("2020-02-28 00:00", 12, "2021-03-01 00:00", true)]
        [InlineData("2020-02-28 00:00", 24, "2022-03-01 00:00", true)]
        [InlineData("2020-02-28 00:00", 12, "2021-02-27 00:00", false)]
        [InlineData("2020-02-28 00:00", 6, "2020-08-29 00:00", false)]
        [InlineData("2019-02-28 00:00", 12, "2020-02-29 00:00", false)]
        [InlineData("2020-02-29 00:00", 12, "2021-03-01 00:00", false)]
        public void IsNextRecommendedCalibrationDateValid_ComparesTheDateTheIntervalGivesWithTheLeapYearAllowance(
            string calibrationDate, int intervalInMonths, string nextRecommendedDate, bool expected)
        {
            Assert.Equal(expected, ValidationUtilities.IsNextRecommendedCalibrationDateValid(
                Date(calibrationDate), intervalInMonths, Date(nextRecommendedDate)));
        }
    }
}
