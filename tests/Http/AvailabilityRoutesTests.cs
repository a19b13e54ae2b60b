/*
 * Asks for availability over a two-week window starting tomorrow at midnight UTC, so every request
 * covers the same span. The tests check how the window is split per granularity and the share per
 * system. They also check how the comparison route handles a mix of existing, unknown and invalid
 * ids, and which errors the routes answer with 400.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Http
{
    /// <summary>
    /// The availability routes over the coming two weeks, which the assets of the connected
    /// lab-pxi-01 spend in their system as far as their location history knows.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class AvailabilityRoutesTests
    {
        private const string Smu = "31252;01F2A3B4;4243;1";
        private const string Chassis = "30530;01C5D3E7;4243;1";

        /// <summary>
        /// Tomorrow's UTC date is fixed once when the class is first used, so every label and
        /// period in the run agrees.
        /// </summary>
        private static readonly DateTime Start = DateTime.UtcNow.Date.AddDays(1);
        /// <summary>
        /// Day(0) and Day(14) make a window of exactly fourteen days, from midnight to midnight
        /// UTC.
        /// </summary>
        private static readonly string Period = "startDate=" + Day(0) + "T00:00:00Z&endDate=" + Day(14) + "T00:00:00Z";

        private readonly RouteClient _client;

        public AvailabilityRoutesTests(ServiceFixture service)
        {
            _client = new RouteClient(service);
        }

        /// <summary>
        /// Offsets from Start are formatted with the invariant culture so that the labels do not
        /// depend on the machine's culture.
        /// </summary>
        private static string Day(int days, string format = "yyyy-MM-dd")
        {
            return Start.AddDays(days).ToString(format, CultureInfo.InvariantCulture);
        }

        [Theory]
        [InlineData("Week", "{0}|{7}")]
        [InlineData("Month", "{0}")]
        [InlineData("None", "{0}-{14}")]
        public void SplitsThePeriodByTheGranularityAndGivesTheShareOfEachPartSpentInEachSystem(string granularity, string labels)
        {
            // Fifteen day labels in the answer's key format, so the placeholders {0} to {14} in a
            // row's pattern pick days by offset.
            var days = Enumerable.Range(0, 15).Select(day => (object)Day(day, "yyyy/MM/dd")).ToArray();

            var availability = _client.Get("assets/" + Smu + "/history/availability?granularity=" + granularity + "&" + Period);

            var system = availability.Single();
            Assert.Equal("lab-pxi-01", (string)system["systemName"]);
            // After Format, the pattern is split on '|': Week gives two keys, day 0 and day 7;
            // Month gives one key, day 0; None gives a single key "day 0-day 14".
            Assert.Equal(string.Format(labels, days).Split('|'), system["availabilityData"].Select(data => (string)data["key"]));
            // Each part must show a share of 100 to six decimal places.
            Assert.All(system["availabilityData"], data => Assert.Equal(100.0, (double)data["value"], 6));
        }

        [Fact]
        public void ComparesTheAssetsThatExistAndNamesTheOthersInTheError()
        {
            // Two existing ids, one unknown and one malformed, so the answer holds both results
            // and errors.
            var body = "{\"assetIds\":[\"" + Smu + "\",\"" + Chassis + "\",\"1;2;3;4\",\"bad!\"],\"startDate\":\"" + Day(0) + "\",\"endDate\":\"" + Day(14) + "\"}";

            var comparison = _client.Post("compare-assets-availability", body);

            var assets = comparison["availabilityComparisons"];
            // The names are sorted, so the order of the answer does not matter.
            Assert.Equal(new[] { "PXI1", "SMU1" }, assets.Select(asset => (string)asset["assetName"]).OrderBy(name => name));
            Assert.All(assets, asset => Assert.Equal(100.0, (double)asset["availabilityHistory"].Single(data => (string)data["key"] == "lab-pxi-01")["value"], 6));
            Assert.Equal("Skyline.OneOrMoreErrorsOccurred", (string)comparison["error"]["name"]);
            var inner = comparison["error"]["innerErrors"].Select(error => (string)error["name"] + " " + (string)error["resourceId"]);
            // The inner errors are compared in order, with the malformed id first and then the
            // unknown one, each naming the id it is about.
            Assert.Equal(new[] { "AssetPerformanceManagement.InvalidAssetIdentifier bad!", "AssetPerformanceManagement.NonExistingAssetWithIdentifier 1;2;3;4" }, inner);
        }

        /// <summary>
        /// "Day" is not a granularity, and an end before the start is an InvalidTimeSpan. One
        /// existing id plus one unknown id is NotEnoughValidAssetIdentifiers, while the two
        /// existing ids above are accepted.
        /// </summary>
        [Theory]
        [InlineData(HttpMethod.HttpGet, "assets/bad!/history/availability", null, "GetAssetAvailabilityFailed")]
        [InlineData(HttpMethod.HttpGet, "assets/" + Smu + "/history/availability?granularity=Day", null, "GetAssetAvailabilityFailed")]
        [InlineData(HttpMethod.HttpGet, "assets/" + Smu + "/history/availability?startDate=yesterday", null, "GetAssetAvailabilityFailed")]
        [InlineData(HttpMethod.HttpPost, "compare-assets-availability", "{'assetIds':['" + Smu + "','" + Chassis + "'],'startDate':'2026-02-01','endDate':'2026-01-01'}", "InvalidTimeSpan")]
        [InlineData(HttpMethod.HttpPost, "compare-assets-availability", "{'assetIds':['" + Smu + "','1;2;3;4'],'startDate':'2026-01-01','endDate':'2026-02-01'}", "NotEnoughValidAssetIdentifiers")]
        [InlineData(HttpMethod.HttpPost, "compare-assets-availability", "{'assetIds':", null)]
        public void BadRequestsAreAnswered400WithTheirError(HttpMethod method, string path, string body, string error)
        {
            var answer = _client.Send(method, path, body, HttpStatusCode.BadRequest);

            // A null error in a row stands for the web services malformed body error.
            Assert.Equal(error == null ? "WebServices.MalformedJsonRequestBody" : "AssetPerformanceManagement." + error, (string)answer["error"]["name"]);
        }
    }
}
