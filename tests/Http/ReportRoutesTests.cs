/*
 * Downloads CSV reports from the asset and history routes of the shared service. Each report must
 * come back 200 with a Filename header made of the report name, a space, 18 digits and .csv. It
 * must also have the expected column header row and at least one row for the asset named SMU1.
 * Id-filtered queries must contain exactly one data row. History queries that do not ask for a CSV
 * download, or whose JSON is cut off, are answered 400 with the malformed request body error.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Http
{
    /// <summary>
    /// The CSV reports the routes answer for download, on the assets of the sample systems.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class ReportRoutesTests
    {
        /// <summary>
        /// Identifier of the asset named SMU1; it is used as it stands both in route paths and in
        /// the id and ids bodies.
        /// </summary>
        private const string Smu = "31252;01F2A3B4;4243;1";
        private const string SmuPath = "niapm/v1/assets/" + Smu;
        /// <summary>
        /// JSON fragment asking for a CSV download; it is appended inside each POST body that needs
        /// a file.
        /// </summary>
        private const string Download = "'responseFormat':'Csv','destination':'Download'";

        private readonly ServiceFixture _service;

        public ReportRoutesTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// rows is the expected number of data rows. It is set only for the id-filtered queries,
        /// where exactly one asset matches, and null skips the count.
        /// </summary>
        [Theory]
        [InlineData(HttpMethod.HttpGet, "niapm/v1/assets?responseFormat=Csv&destination=Download", null, "Assets Report", "Minion Id,System,Connection,Name,", null)]
        [InlineData(HttpMethod.HttpGet, "niapm/v1/assets?calibratableOnly=true&responseFormat=Csv&destination=Download", null, "Calibrated Assets Report", "Minion Id,System,Connection,Name,", null)]
        [InlineData(HttpMethod.HttpPost, "niapm/v1/query-assets", "{'ids':['" + Smu + "']," + Download + "}", "Assets Report", "Minion Id,System,Connection,Name,", 1)]
        [InlineData(HttpMethod.HttpPost, "niapm/v1/query-assets", "{'ids':['" + Smu + "'],'calibratableOnly':true," + Download + "}", "Calibrated Assets Report", "Minion Id,System,Connection,Name,", 1)]
        [InlineData(HttpMethod.HttpPost, SmuPath + "/history/query-calibration", "{'id':'" + Smu + "'," + Download + "}", "SMU1 (01F2A3B4) Calibration History Report", "Name,Calibration Date,", null)]
        [InlineData(HttpMethod.HttpPost, SmuPath + "/history/query-location", "{'id':'" + Smu + "'," + Download + "}", "SMU1 (01F2A3B4) Location History Report", "Name,Timestamp,", null)]
        public void DownloadsTheReportWithItsNameInTheFilenameHeader(HttpMethod method, string path, string body, string name, string header, int? rows)
        {
            var response = _service.Send(method, path, body);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Regex.Escape keeps the parentheses in the history report names literal, and the
            // anchors require nothing else in the filename.
            Assert.Matches("^" + Regex.Escape(name) + @" \d{18}\.csv$", response.Headers["Filename"]);
            // Both CRLF and LF are split on, and empty entries are dropped, so a trailing line
            // break adds no line.
            var lines = ServiceFixture.Text(response).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith(header, lines[0]);
            // The header row is excluded so that a data row, not the header, must name SMU1.
            Assert.Contains(lines, line => line.Contains("SMU1,") && !line.StartsWith("Minion"));
            if (rows.HasValue)
            {
                // Subtracting the header line gives the number of data rows.
                Assert.Equal(rows.Value, lines.Length - 1);
            }
        }

        /// <summary>
        /// A body with no format, a JSON download and a truncated body all fail the same way, so
        /// these history routes accept only a CSV download request.
        /// </summary>
        [Theory]
        [InlineData(SmuPath + "/history/query-calibration", "{'id':'" + Smu + "'}")]
        [InlineData(SmuPath + "/history/query-location", "{'id':'" + Smu + "','responseFormat':'Json','destination':'Download'}")]
        [InlineData(SmuPath + "/history/query-location", "{'id':")]
        public void AHistoryQueryThatIsNoReportIsAnswered400(string path, string body)
        {
            var response = _service.Send(HttpMethod.HttpPost, path, body);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("WebServices.MalformedJsonRequestBody", ServiceFixture.Text(response));
        }
    }
}
