/*
 * Checks the service that the shared fixture starts. It must go live and answer the root and v1
 * paths over the message bus with the version and the operations the caller's privileges allow. It
 * must return 404 for an unknown version and stay down with a configuration error when started
 * without its configuration section.
 */
using System.Net;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.Host;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests
{
    /// <summary>
    /// The service started as the host starts it, answering over the bus.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class StartTests
    {
        private readonly ServiceFixture _service;

        public StartTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void GoesLiveAndAnswersTheRootWithTheVersionAndTheOperations()
        {
            Assert.True(_service.Host.Service.IsLive);

            // Sent with the fixture's default privileges, Read and Write, so writeAssets shows as
            // available.
            var response = _service.Send(HttpMethod.HttpGet, "niapm");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var body = JObject.Parse(ServiceFixture.Text(response));
            Assert.Equal("18.5.0.55240", (string)body["version"]);
            Assert.True((bool)body["v1"]["operations"]["writeAssets"]["available"]);
        }

        [Theory]
        [InlineData("Read", true, false)]
        [InlineData("Write", false, true)]
        public void TheCallersPrivilegesShapeTheOperations(string privilege, bool canRead, bool canWrite)
        {
            // Passing one privilege replaces the defaults, so each case grants exactly one.
            var response = _service.Send(HttpMethod.HttpGet, "niapm/v1", null, privilege);

            var operations = JObject.Parse(ServiceFixture.Text(response))["operations"];
            Assert.Equal(canRead, (bool)operations["readAssets"]["available"]);
            Assert.Equal(canWrite, (bool)operations["writeAssets"]["available"]);
        }

        [Fact]
        public void AnotherVersionIsNotFound()
        {
            Assert.Equal(HttpStatusCode.NotFound, _service.Send(HttpMethod.HttpGet, "niapm/v2").StatusCode);
        }

        [Fact]
        public void WithoutItsSectionTheServiceDoesNotGoLive()
        {
            // GetRange(0, 0) gives an empty list, so the host starts with no section for the
            // service.
            using (var host = ServiceHost.Start(AssetPerformanceManagementService.Name, ServiceFixture.Sections("unused").GetRange(0, 0)))
            {
                Assert.False(host.Service.IsLive);
                // The error name carries a prefix before a dot, and only the part after it is
                // compared.
                Assert.Equal(AssetPerformanceManagementServiceErrorCodes.InvalidConfiguration.Name, host.Service.ConfigurationError.Name.Split('.')[1]);
            }
        }
    }
}
