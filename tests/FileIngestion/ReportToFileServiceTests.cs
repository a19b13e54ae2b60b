/*
 * Sends the same CSV report request twice, first to Download and then to FileService, for GET
 * assets and for three POST queries. It lists the ingestion folder between the two requests, so
 * the one file the second request adds can be found. That file must match the download's body byte
 * for byte, and its name must start with the download's file name.
 */
using System.IO;
using System.Linq;
using System.Net;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.FileIngestion
{
    /// <summary>
    /// Reports with destination=FileService: answered with the file id, the file holds the CSV that
    /// destination=Download answers with.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class ReportToFileServiceTests
    {
        /// <summary>
        /// The id goes into both the paths and the JSON bodies of the POST rows.
        /// </summary>
        private const string SmuId = "31252;01F2A3B4;4243;1";
        /// <summary>
        /// The {0} is filled with the destination by string.Format; the bodies in the rows double
        /// their JSON braces as "{{" and "}}" so that Format leaves single ones.
        /// </summary>
        private const string Report = "\"responseFormat\":\"Csv\",\"destination\":\"{0}\"";
        private readonly ServiceFixture _service;

        public ReportToFileServiceTests(ServiceFixture service)
        {
            _service = service;
        }

        [Theory]
        [InlineData(HttpMethod.HttpGet, "niapm/v1/assets?responseFormat=Csv&destination={0}", null)]
        [InlineData(HttpMethod.HttpPost, "niapm/v1/query-assets", "{{\"ids\":[\"" + SmuId + "\"]," + Report + "}}")]
        [InlineData(HttpMethod.HttpPost, "niapm/v1/assets/" + SmuId + "/history/query-calibration", "{{\"id\":\"" + SmuId + "\"," + Report + "}}")]
        [InlineData(HttpMethod.HttpPost, "niapm/v1/assets/" + SmuId + "/history/query-location", "{{\"id\":\"" + SmuId + "\"," + Report + "}}")]
        public void TheFileHoldsTheDownloadedReport(HttpMethod method, string path, string body)
        {
            // A GET row has a null body, so Format is applied only when there is one.
            var download = _service.Send(method, string.Format(path, "Download"), body == null ? null : string.Format(body, "Download"));
            // Only files this request adds survive the Except below, and Assert.Single fails if it
            // added none or several.
            var before = Directory.GetFiles(_service.FileIngestion.Folder);

            var response = _service.Send(method, string.Format(path, "FileService"), body == null ? null : string.Format(body, "FileService"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.False(string.IsNullOrEmpty((string)JObject.Parse(ServiceFixture.Text(response))["fileId"]));
            var file = Assert.Single(Directory.GetFiles(_service.FileIngestion.Folder).Except(before));
            // The Filename header is cut at its last space, and the part before it must prefix the
            // stored file's name; a header without a space would make Substring throw.
            var downloadName = download.Headers["Filename"];
            Assert.StartsWith(downloadName.Substring(0, downloadName.LastIndexOf(' ')), Path.GetFileName(file));
            Assert.Equal(download.Body, File.ReadAllBytes(file));
        }
    }
}
