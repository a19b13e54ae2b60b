/*
 * Checks the calibration history routes through a RouteClient on the shared fixture. Reads use the
 * SMU's sample history; writes go to the one non-NI asset, and each test deletes what it recorded
 * so the shared state is left as found. Record posts a calibration and finds its id in the history
 * by date. Delete posts ids to the delete route. The theories pin the 400 error for each rejected
 * body, and the status for requests the routes cannot serve.
 */
using System;
using System.Linq;
using System.Net;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Http
{
    /// <summary>
    /// The calibration history routes. External calibrations are recorded on the one asset of the
    /// sample systems that is not NI's, the Dell system of bench-pc-02, and deleted again.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class CalibrationRoutesTests
    {
        /// <summary>
        /// The space in the asset id is sent escaped as %20.
        /// </summary>
        private const string Dell = "assets/Precision%203660;7XK2QD3;Dell;0";
        private const string Smu = "assets/31252;01F2A3B4;4243;1";

        private readonly RouteClient _client;

        public CalibrationRoutesTests(ServiceFixture service)
        {
            _client = new RouteClient(service);
        }

        /// <summary>
        /// The next recommended date is the date plus the interval in months, so it passes the date
        /// check; "o" keeps the exact instant, and the two sensor readings are checked again after
        /// the round trip.
        /// </summary>
        private static string Calibration(DateTime date, int interval)
        {
            return "{'externalCalibration':{'date':'" + date.ToString("o") + "','recommendedInterval':" + interval + ",'nextRecommendedDate':'" + date.AddMonths(interval).ToString("o")
                + "','isLimited':true,'temperatureSensors':[{'name':'A','reading':21},{'name':'B','reading':-40}],'operator':{'displayName':'Jane','userId':'7'}}}";
        }

        /// <summary>
        /// The null expected status lets a 204 come back as null, which becomes an empty array.
        /// </summary>
        private JToken[] History(string asset)
        {
            // An empty history is answered 204 without a body.
            var history = _client.Get(asset + "/history/calibration", null);
            return history?["calibrationHistory"].ToArray() ?? new JToken[0];
        }

        /// <summary>
        /// The new entry is found by its date, so each call must use a date not already in the
        /// asset's history.
        /// </summary>
        private string Record(DateTime date, int interval)
        {
            _client.Post(Dell + "/history/calibration", Calibration(date, interval), HttpStatusCode.Created);
            return (string)History(Dell).Single(entry => (DateTime)entry["date"] == date)["id"];
        }

        /// <summary>
        /// Builds {"calibrationIds":["a","b"]} from the ids in order.
        /// </summary>
        private JToken Delete(params string[] ids)
        {
            var body = "{\"calibrationIds\":[" + string.Join(",", ids.Select(id => "\"" + id + "\"")) + "]}";
            return _client.Post(Dell + "/history/delete-calibrations", body);
        }

        [Fact]
        public void GetsTheCalibrationHistoryOfAnAssetPaged()
        {
            var history = History(Smu);

            var page = _client.Get(Smu + "/history/calibration?skip=1&take=1")["calibrationHistory"];

            var external = history.Single(entry => (string)entry["calibrationType"] == "EXTERNAL_CALIBRATION");
            Assert.Equal(new DateTime(2026, 3, 2, 0, 0, 0, DateTimeKind.Utc), (DateTime)external["date"]);
            Assert.Equal("Calibrated by the metrology lab", (string)external["comments"]);
            Assert.Contains(history, entry => (string)entry["calibrationType"] == "SELF_CALIBRATION");
            // The second entry of the full history must be the only one in the page with skip=1
            // and take=1, so paging follows the history's order.
            Assert.Equal((string)history[1]["id"], (string)page.Single()["id"]);
        }

        [Fact]
        public void DeletesTheCalibrationsOfTheAssetAndNamesTheIdsItDoesNotHave()
        {
            // The date is unique to this test, so Record finds exactly the entry it made.
            var id = Record(new DateTime(2021, 3, 3, 0, 0, 0, DateTimeKind.Utc), 24);

            var answer = Delete(id, "unknown-id");

            // Only the unknown id gets an error message, and the recorded one is removed.
            Assert.Equal("Could not delete calibration with Id: unknown-id.", (string)answer["errors"].Single());
            Assert.DoesNotContain(History(Dell), entry => (string)entry["id"] == id);
        }

        [Fact]
        public void RecordsExternalCalibrationsAsTheSignedInUserAndShowsTheLatestOnTheAsset()
        {
            var latest = new DateTime(2020, 6, 1, 0, 0, 0, DateTimeKind.Utc);
            var older = new DateTime(2019, 6, 1, 9, 30, 0, DateTimeKind.Utc);
            // The later date is recorded first, so the asset's shown calibration must be chosen by
            // date, not by order of recording.
            var latestId = Record(latest, 12);
            var olderId = Record(older, 6);

            var entry = History(Dell).Single(e => (string)e["id"] == olderId);
            Assert.Equal("MANUAL", (string)entry["calibrationMode"]);
            // The operator sent in the body is not what is stored; the entry names the signed-in
            // user.
            Assert.Equal("admin", (string)entry["user"]["displayName"]);
            Assert.Equal("1", (string)entry["user"]["userId"]);
            Assert.Equal(new[] { 21.0, -40.0 }, entry["temperatureSensors"].Select(sensor => (double)sensor["reading"]));
            Assert.True((bool)_client.Get(Dell)["supportsExternalCalibration"]);
            Assert.Equal(latest, (DateTime)_client.Get(Dell)["externalCalibration"]["date"]);
            Delete(latestId);
            // After the latest is deleted, the asset falls back to the older calibration, and the
            // final delete leaves the asset as it was.
            Assert.Equal(older, (DateTime)_client.Get(Dell)["externalCalibration"]["date"]);
            Delete(olderId);
        }

        /// <summary>
        /// A date in 2100, an interval of 121 months, a next date a month past the interval, an
        /// empty sensor list and a reading of 100.5 are each refused with their own error. A NI
        /// asset, an unknown asset and an empty body get errors of their own.
        /// </summary>
        [Theory]
        [InlineData(Smu, "2023-05-10", 12, "2024-05-10", "[{'reading':20}]", "NonNICalibrationInsertIsInvalidForNIAssets")]
        [InlineData("assets/1;2;3;4", "2023-05-10", 12, "2024-05-10", "[{'reading':20}]", "NonExistingAssetWithIdentifier")]
        [InlineData(Dell, "2100-01-01", 12, "2101-01-01", "[{'reading':20}]", "NonNICalibrationHasInvalidCalibrationDate")]
        [InlineData(Dell, "2023-01-01", 121, "2033-02-01", "[{'reading':20}]", "NonNICalibrationHasInvalidRecommendedInterval")]
        [InlineData(Dell, "2023-01-01", 12, "2024-02-01", "[{'reading':20}]", "NonNICalibrationHasInvalidNextRecommendedDate")]
        [InlineData(Dell, "2023-01-01", 12, "2024-01-01", "[]", "NonNICalibrationHasInvalidTemperatureCount")]
        [InlineData(Dell, "2023-01-01", 12, "2024-01-01", "[{'reading':100.5}]", "NonNICalibrationHasInvalidTemperatureReading")]
        // The date must be new to the asset's external calibrations before the asset is looked at.
        [InlineData(Smu, "2026-03-02T12:00:00Z", 12, "2027-03-02", "[{'reading':20}]", "NonNICalibrationDoesDoesNotHaveUniqueDate")]
        [InlineData(Dell, null, 0, null, null, "NonNICalibrationIsNull")]
        public void AnExternalCalibrationTheFacadeRejectsIsAnswered400(string asset, string date, int interval, string next, string sensors, string error)
        {
            // A null date sends an empty object, which the route treats as a missing calibration.
            var body = date == null ? "{}" : "{'externalCalibration':{'date':'" + date + "','recommendedInterval':" + interval + ",'nextRecommendedDate':'" + next + "','temperatureSensors':" + sensors + "}}";

            var answer = _client.Post(asset + "/history/calibration", body, HttpStatusCode.BadRequest);

            Assert.Equal("AssetPerformanceManagement." + error, (string)answer["error"]["name"]);
        }

        /// <summary>
        /// A delete on an unknown asset is answered with NotFound and the history of one with
        /// NoContent, neither with an error body. A delete on a NI asset and a bad id or take are
        /// answered with 400 and a named error.
        /// </summary>
        [Theory]
        [InlineData(Dell + "/history/calibration", "{'externalCalibration':", HttpStatusCode.BadRequest, "WebServices.MalformedJsonRequestBody")]
        [InlineData(Dell + "/history/delete-calibrations", "{'calibrationIds':", HttpStatusCode.BadRequest, "WebServices.MalformedJsonRequestBody")]
        [InlineData(Smu + "/history/delete-calibrations", "{}", HttpStatusCode.BadRequest, "AssetPerformanceManagement.NonNIDeleteCalibrationNotAvailableForNIAssets")]
        [InlineData("assets/bad!id/history/calibration", null, HttpStatusCode.BadRequest, "AssetPerformanceManagement.GetCalibrationHistoryFailed")]
        [InlineData(Smu + "/history/calibration?take=x", null, HttpStatusCode.BadRequest, "AssetPerformanceManagement.GetCalibrationHistoryFailed")]
        [InlineData("assets/1;2;3;4/history/delete-calibrations", "{}", HttpStatusCode.NotFound, null)]
        [InlineData("assets/1;2;3;4/history/calibration", null, HttpStatusCode.NoContent, null)]
        public void OtherRequestsTheRoutesCannotServeGetTheirStatusAndError(string path, string body, HttpStatusCode status, string error)
        {
            var answer = _client.Send(body == null ? HttpMethod.HttpGet : HttpMethod.HttpPost, path, body, status);

            // A response without a body gives null here, which matches the rows whose error is
            // null.
            Assert.Equal(error, (string)answer?["error"]["name"]);
        }
    }
}
