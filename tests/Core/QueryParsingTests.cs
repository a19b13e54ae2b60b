/*
 * Turns a URI template, a path and a query string into a query object the way the HTTP controller
 * does, then checks what each field comes out as. Parse resolves the path and query against a
 * fixed base address and matches the result to the template. It wraps the match in a RouteMatch
 * and hands it to QueryCreator.CreateQueryFromUri. The theories pin defaults for missing values,
 * clamping of negative paging, which format and destination pairs count as inline or report
 * requests, and which exception each malformed value raises. The facts pin the availability
 * defaults and how dates are given their DateTimeKind.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.SkylineUtilities.Http;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Core
{
    /// <summary>
    /// The query strings of GET niapm/v1/assets and of the availability history, parsed as the
    /// HTTP controller parses them: a matched URI template handed to QueryCreator.
    /// </summary>
    [UseInvariantCulture]
    public class QueryParsingTests
    {
        /// <summary>
        /// The {version} placeholder lets the path's "v1" match, and both helpers pass paths that
        /// fit these templates.
        /// </summary>
        private const string AssetsTemplate = "niapm/v{version}/assets";
        private const string AvailabilityTemplate = "niapm/v{version}/assets/{id}/history/availability";

        /// <summary>
        /// Any query type with a parameterless constructor can be parsed here; the path picks the
        /// template's variables and the query supplies the fields.
        /// </summary>
        private static T Parse<T>(string template, string path, string query)
            where T : BaseQuery, new()
        {
            var baseAddress = new Uri("http://localhost/");
            var match = new UriTemplate(template).Match(baseAddress, new Uri(baseAddress, path + query));
            // Match gives null when the path does not fit the template, so a mistyped path fails
            // here and not inside QueryCreator.
            Assert.NotNull(match);

            return QueryCreator.CreateQueryFromUri<T>(new RouteMatch(match, 1));
        }

        private static GetAssetsQuery ParseAssetsQuery(string query)
        {
            return Parse<GetAssetsQuery>(AssetsTemplate, "niapm/v1/assets", query);
        }

        private static AssetAvailabilityFilterQuery ParseAvailabilityQuery(string query)
        {
            return Parse<AssetAvailabilityFilterQuery>(AvailabilityTemplate, "niapm/v1/assets/a1/history/availability", query);
        }

        /// <summary>
        /// Rows pin the defaults skip 0, take -1, Json, Inline and false; negative paging is
        /// clamped to those same defaults (-4 to 0, -7 to -1); an empty "skip=" counts as missing;
        /// take=0 is kept; and "False" parses as a bool despite its capital letter.
        /// </summary>
        [Theory]
        [InlineData("", 0, -1, "Json", "Inline", false)]
        [InlineData("?skip=2&take=5&responseFormat=Csv&destination=Download&calibratableOnly=true", 2, 5, "Csv", "Download", true)]
        [InlineData("?skip=-4&take=-7", 0, -1, "Json", "Inline", false)]
        [InlineData("?skip=&take=0&destination=FileService&calibratableOnly=False", 0, 0, "Json", "FileService", false)]
        public void GetAssetsQuery_TakesValuesFromTheQueryString_DefaultsMissingOnesAndClampsPaging(
            string query, int skip, int take, string responseFormat, string destination, bool calibratableOnly)
        {
            var parsed = ParseAssetsQuery(query);

            Assert.Equal(skip, parsed.Skip);
            Assert.Equal(take, parsed.Take);
            // Enums are compared by their names, so the expected values can stay strings in the
            // InlineData.
            Assert.Equal(responseFormat, parsed.ResponseFormat.ToString());
            Assert.Equal(destination, parsed.Destination.ToString());
            Assert.Equal(calibratableOnly, parsed.CalibratableOnly);
        }

        /// <summary>
        /// Only Json with Inline is inline, and only Csv sent to Download or FileService is a
        /// report; Csv with Inline and Json with Download are neither, which the rows pin as the
        /// two mixed cases.
        /// </summary>
        [Theory]
        [InlineData("Json", "Inline", true, false)]
        [InlineData("Csv", "Download", false, true)]
        [InlineData("Csv", "FileService", false, true)]
        [InlineData("Csv", "Inline", false, false)]
        [InlineData("Json", "Download", false, false)]
        public void ResponseFormatQuery_IsInlineOnlyForJsonInlineAndAReportOnlyForCsvSentAway(
            string responseFormat, string destination, bool isInline, bool isReport)
        {
            var parsed = ParseAssetsQuery($"?responseFormat={responseFormat}&destination={destination}");

            Assert.Equal(isInline, parsed.IsInlineRequest());
            Assert.Equal(isReport, parsed.IsReportRequest());
        }

        /// <summary>
        /// "1.5" fails for an integer field as a FormatException, while 99999999999 is numeric but
        /// past int's range and so overflows; "download" fails even though "Download" parses, so
        /// enum names must match in case, unlike the bool row above.
        /// </summary>
        [Theory]
        [InlineData("take=abc", typeof(FormatException))]
        [InlineData("skip=1.5", typeof(FormatException))]
        [InlineData("calibratableOnly=yes", typeof(FormatException))]
        [InlineData("take=99999999999", typeof(OverflowException))]
        [InlineData("responseFormat=Xml", typeof(ArgumentException))]
        [InlineData("destination=download", typeof(ArgumentException))]
        public void GetAssetsQuery_MalformedValueThrowsAnExceptionTheControllerAnswersWith400(string query, Type exceptionType)
        {
            // Each row holds one pair without the leading "?", which is added here.
            Assert.Throws(exceptionType, () => ParseAssetsQuery("?" + query));
        }

        /// <summary>
        /// Month 13 and an unparseable word both fail as dates, and "Year" is not a granularity
        /// name.
        /// </summary>
        [Theory]
        [InlineData("startDate=yesterday", typeof(FormatException))]
        [InlineData("endDate=2023-13-45", typeof(FormatException))]
        [InlineData("granularity=Year", typeof(ArgumentException))]
        public void AvailabilityQuery_MalformedValueThrowsAnExceptionTheControllerAnswersWith400(string query, Type exceptionType)
        {
            Assert.Throws(exceptionType, () => ParseAvailabilityQuery("?" + query));
        }

        [Fact]
        public void AvailabilityQuery_WithoutParametersCoversTheCurrentMonthUntilNowByWeek()
        {
            // Taking the time before and after the parse brackets the default end time, which is
            // set during the parse.
            var before = DateTime.UtcNow;
            var parsed = ParseAvailabilityQuery("");
            var after = DateTime.UtcNow;

            // The expected start is midnight on the first of the current month. DateTime equality
            // ignores Kind, so the kind is checked separately on the next lines.
            Assert.Equal(new DateTime(before.Year, before.Month, 1, 0, 0, 0, DateTimeKind.Local), parsed.StartDate);
            Assert.Equal(DateTimeKind.Local, parsed.StartDate.Kind);
            Assert.Equal(DateTimeKind.Local, parsed.EndDate.Kind);
            // EndDate is local, so it is converted to UTC to compare with the UtcNow bounds.
            Assert.InRange(parsed.EndDate.ToUniversalTime(), before, after);
            Assert.Equal("Week", parsed.Granularity.ToString());
        }

        [Fact]
        public void AvailabilityQuery_ReadsDatesAsLocalTimeAndTheGranularityByName()
        {
            // The start carries a "Z" and the end has no zone, so both kinds of input are
            // exercised in one parse.
            var parsed = ParseAvailabilityQuery("?startDate=2023-03-01T00:00:00Z&endDate=2023-04-01T12:30:00&granularity=Month");

            Assert.Equal(DateTimeKind.Local, parsed.StartDate.Kind);
            // The UTC instant is converted to local time, so converting back must give the instant
            // that was sent.
            Assert.Equal(new DateTime(2023, 3, 1, 0, 0, 0, DateTimeKind.Utc), parsed.StartDate.ToUniversalTime());
            // A date without a zone is taken as local time as it stands.
            Assert.Equal(DateTimeKind.Local, parsed.EndDate.Kind);
            // Rebuilding from Ticks drops the kind, so the wall-clock 12:30 is compared as
            // written, without any time-zone shift.
            Assert.Equal(new DateTime(2023, 4, 1, 12, 30, 0), new DateTime(parsed.EndDate.Ticks));
            Assert.Equal("Month", parsed.Granularity.ToString());
        }
    }
}
