/*
 * Checks the asset routes against the assets the service holds from the sample systems, mostly by
 * comparing one route's answer with another's rather than with fixed counts. A RouteClient built
 * on the shared ServiceFixture sends each request and parses the JSON answer. The tests cover
 * listing, paging, single lookup, filter queries, 400 answers, deletion and the two summaries. The
 * fixture is shared by the collection, so the delete test brings the deleted asset back before it
 * ends, and other tests still see it.
 */
using System.Linq;
using System.Net;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.SystemsManagement;
using Newtonsoft.Json.Linq;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Http
{
    /// <summary>
    /// The asset routes on the assets the service read from the sample systems at start.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class AssetRoutesTests
    {
        /// <summary>
        /// Semicolon-separated asset ids, used both as expected values and inside request paths.
        /// </summary>
        private const string Smu = "31252;01F2A3B4;4243;1";
        private const string Chassis = "30530;01C5D3E7;4243;1";
        private const string Controller = "31517;030A1B2C;4243;0";
        private const string Daq = "30227;01D9C8E2;4243;2";

        private readonly ServiceFixture _service;
        private readonly RouteClient _client;

        public AssetRoutesTests(ServiceFixture service)
        {
            _service = service;
            _client = new RouteClient(service);
        }

        /// <summary>
        /// Keeps the order of the answer, which the paging checks depend on.
        /// </summary>
        private static string[] Ids(JToken body)
        {
            return body["assets"].Select(asset => (string)asset["id"]).ToArray();
        }

        [Fact]
        public void ListsTheAssetsPagedAndTheCalibratableOnesOnRequest()
        {
            var all = Ids(_client.Get("assets"));
            var page = Ids(_client.Get("assets?skip=1&take=2"));
            var calibratable = _client.Get("assets?calibratableOnly=true");

            Assert.Contains(Smu, all);
            // The page must be the same slice of the unpaged list, which pins both the order and
            // skip and take together.
            Assert.Equal(all.Skip(1).Take(2), page);
            Assert.Contains(Smu, Ids(calibratable));
            Assert.DoesNotContain(Chassis, Ids(calibratable));
            Assert.All(calibratable["assets"], asset => Assert.True((bool)asset["supportsSelfCalibration"] || (bool)asset["supportsExternalCalibration"]));
        }

        [Fact]
        public void GetsOneAssetWithWhatItsSystemReportedAndNoUnknownOne()
        {
            // Here the semicolons are sent escaped as %3B, while other requests send them raw, so
            // both forms must resolve to the same asset.
            var asset = _client.Get("assets/" + Smu.Replace(";", "%3B"));

            Assert.Equal(Smu, (string)asset["id"]);
            // An unknown id is expected to be answered with NotFound and no body.
            Assert.Null(_client.Get("assets/1;2;3;4", HttpStatusCode.NotFound));
            Assert.Equal("SMU1", (string)asset["name"]);
            Assert.Equal("PCI_PXI", (string)asset["busType"]);
            Assert.Equal(2, (int)asset["location"]["slotNumber"]);
            Assert.Equal("Calibrated by the metrology lab", (string)asset["externalCalibration"]["comments"]);
            Assert.Equal(35.2, (double)asset["temperatureSensors"][0]["reading"]);
        }

        [Theory]
        [InlineData("serialNumber", "SerialNumber", "'01F2'", "Contains", Smu, Chassis)]
        [InlineData("modelNumber", "ModelNumber", "31252", "GreaterThan", Controller, Smu)]
        [InlineData("slotNumber", "SlotNumber", "2", "LessThanOrEqual", Smu, Daq)]
        [InlineData("supportsSelfCalibration", "SupportsSelfCalibration", "true", "Equals", Smu, Chassis)]
        [InlineData("nextRecommendedCalibrationDate", "ExternalCalibration.NextRecommendedDate", "'2027-01-01T00:00:00Z'", "GreaterThan", Smu, Daq)]
        [InlineData("assetPresence", "AssetPresence", "'NOT_PRESENT'", "DoesNotEqual", Smu, null)]
        public void QueriesAssetsWithTheConditionOfTheFilter(string query, string key, string value, string operation, string matching, string notMatching)
        {
            // Builds single-quoted JSON such as
            // {'filter':{'serialNumberQuery':{'key':'SerialNumber','value':'01F2','operation':'Contains'}}};
            // the value is inserted raw, so string values carry their own quotes in the rows.
            var body = "{'filter':{'" + query + "Query':{'key':'" + key + "','value':" + value + ",'operation':'" + operation + "'}}}";

            var ids = Ids(_client.Post("query-assets", body));

            Assert.Contains(matching, ids);
            // The last row has no id that must be absent, and a null passes as long as no id in
            // the answer is null.
            Assert.DoesNotContain(notMatching, ids);
        }

        [Fact]
        public void QueryPagesWithSkipAndTake()
        {
            // An empty body has no filter and no paging, so it gives the full list to slice.
            var all = Ids(_client.Post("query-assets", "{}"));

            var page = Ids(_client.Post("query-assets", "{\"skip\":2,\"take\":1}"));

            Assert.Equal(all.Skip(2).Take(1), page);
        }

        /// <summary>
        /// A bad id, a non-numeric take, a non-bool flag, an unknown format and Csv without a
        /// destination all fail as GetAssetsFailed. So does an unsupported serial number operation.
        /// A truncated body, and also a body with only responseFormat Csv, come back as malformed
        /// JSON.
        /// </summary>
        [Theory]
        [InlineData("assets/bad!id", null, "GetAssetsFailed")]
        [InlineData("assets?take=abc", null, "GetAssetsFailed")]
        [InlineData("assets?calibratableOnly=maybe", null, "GetAssetsFailed")]
        [InlineData("assets?responseFormat=Xml", null, "GetAssetsFailed")]
        [InlineData("assets?responseFormat=Csv", null, "GetAssetsFailed")]
        [InlineData("query-assets", "{'filter':{'serialNumberQuery':{'key':'SerialNumber','value':'01','operation':'GreaterThan'}}}", "GetAssetsFailed")]
        [InlineData("query-assets", "{'take':", null)]
        [InlineData("query-assets", "{'responseFormat':'Csv'}", null)]
        [InlineData("delete-assets", "[", null)]
        [InlineData("delete-assets", "{}", "DeleteAssetsFailed")]
        public void BadRequestsAreAnswered400WithTheirError(string path, string body, string error)
        {
            // Rows without a body are sent as GET and those with one as POST.
            var answer = _client.Send(body == null ? HttpMethod.HttpGet : HttpMethod.HttpPost, path, body, HttpStatusCode.BadRequest);

            // A null error in a row stands for the web services malformed body error, and every
            // other error is prefixed with the service's name.
            Assert.Equal(error == null ? "WebServices.MalformedJsonRequestBody" : "AssetPerformanceManagement." + error, (string)answer["error"]["name"]);
        }

        [Fact]
        public void DeletesAssetsUntilTheirSystemReportsThemAgain()
        {
            // The request mixes an existing id with an unknown one, and the test only needs the
            // existing one gone afterwards.
            _client.Post("delete-assets", "{\"ids\":[\"" + Daq + "\",\"1;2;3;4\"]}");

            _client.Get("assets/" + Daq, HttpStatusCode.NotFound);
            Assert.DoesNotContain(Daq, Ids(_client.Get("assets")));

            // The update makes the service read bench-pc-02 again, which restores the deleted
            // asset for the other tests sharing the fixture.
            _service.SystemsManagement.PublishMinionUpdated("bench-pc-02", UpdatableMinionProperty.PropertyBag);
            // Passing null as the expected status lets the 404 answers while waiting return null
            // instead of failing.
            RouteClient.Until(() => _client.Get("assets/" + Daq, null) != null);

            // The default expected status now requires the asset to be found.
            _client.Get("assets/" + Daq);
        }

        [Fact]
        public void SummariesCountTheAssetsByStateAsTheListShowsThem()
        {
            var assets = _client.Get("assets")["assets"];
            var summary = _client.Get("asset-summary");
            var calibratable = _client.Get("calibratable-asset-summary");

            // An asset counts as active when its connection state starts with "CONNECTED" and it
            // is present; summing over the list makes notActive the rest, whatever the sample data
            // holds.
            var active = assets.Count(a => ((string)a["location"]["state"]["systemConnection"]).StartsWith("CONNECTED") && (string)a["location"]["state"]["assetPresence"] == "PRESENT");
            Assert.Equal(assets.Count(), (int)summary["total"]);
            Assert.Equal(active, (int)summary["active"]);
            Assert.Equal(assets.Count() - active, (int)summary["notActive"]);
            // The calibratable total must equal the filtered list, while the two due-date counts
            // are taken over the whole list.
            var calibratableAssets = _client.Get("assets?calibratableOnly=true")["assets"];
            Assert.Equal(calibratableAssets.Count(), (int)calibratable["total"]);
            Assert.Equal(assets.Count(a => (string)a["calibrationStatus"] == "PAST_RECOMMENDED_DUE_DATE"), (int)calibratable["pastRecommendedDueDate"]);
            Assert.Equal(assets.Count(a => (string)a["calibrationStatus"] == "APPROACHING_RECOMMENDED_DUE_DATE"), (int)calibratable["approachingRecommendedDueDate"]);
        }
    }
}
