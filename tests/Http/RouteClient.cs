using System;
using System.Net;
using System.Threading;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Http
{
    /// <summary>
    /// Sends the route tests' requests to the shared service and reads the JSON answers.
    /// </summary>
    internal sealed class RouteClient
    {
        private readonly ServiceFixture _service;

        public RouteClient(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Sends a request to a path under niapm/v1, checks the status of the answer unless none
        /// is expected and gives its JSON body; null when it has none.
        /// </summary>
        public JToken Send(HttpMethod method, string path, string body, HttpStatusCode? expected)
        {
            var response = _service.Send(method, "niapm/v1/" + path, body);
            Assert.Equal(expected ?? response.StatusCode, response.StatusCode);
            var text = ServiceFixture.Text(response);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>
        /// Sends a GET request; see <see cref="Send"/>.
        /// </summary>
        public JToken Get(string path, HttpStatusCode? expected = HttpStatusCode.OK)
        {
            return Send(HttpMethod.HttpGet, path, null, expected);
        }

        /// <summary>
        /// Sends a POST request; see <see cref="Send"/>.
        /// </summary>
        public JToken Post(string path, string body, HttpStatusCode? expected = HttpStatusCode.OK)
        {
            return Send(HttpMethod.HttpPost, path, body, expected);
        }

        /// <summary>
        /// Polls the condition for up to 30 seconds.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition() && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
            }
        }
    }
}
