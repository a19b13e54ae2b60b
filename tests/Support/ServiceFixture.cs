using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NationalInstruments.Skyline.AssetPerformanceManagement.Host;
using NationalInstruments.Skyline.FileIngestion.StandIn;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;
using NationalInstruments.SystemsManagement.StandIn;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support
{
    /// <summary>
    /// The service started as host/ starts it, on the broker and the Mongo stand-in that
    /// scripts/test.sh starts (port MONGO_PORT, default 27017), with a database of its own, a copy
    /// of host/systems.json for the systems management stand-in and a folder for file ingestion.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const int TimeoutMilliseconds = 30000;

        public ServiceFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "niapm-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var dataFile = Path.Combine(Folder, "systems.json");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "systems.json"), dataFile);
            SystemsManagement = new SystemsManagementStandIn(dataFile);
            FileIngestion = new FileIngestionStandIn(Path.Combine(Folder, "files"));
            Host = ServiceHost.Start(AssetPerformanceManagementService.Name, Sections(Path.GetFileName(Folder)));
            Client = new MessageService("Tests");
            WaitForTheSyncAtStart();
        }

        public string Folder { get; }

        public SystemsManagementStandIn SystemsManagement { get; }

        public FileIngestionStandIn FileIngestion { get; }

        public ServiceHost Host { get; }

        public MessageService Client { get; }

        /// <summary>
        /// The configuration sections of a service on the Mongo stand-in, in the given database.
        /// </summary>
        public static List<SectionKeyValues> Sections(string database, string mongoPort = null)
        {
            var settings = new Dictionary<string, string>
            {
                { "Mongo.Port", mongoPort ?? Environment.GetEnvironmentVariable("MONGO_PORT") ?? "27017" },
                { "Mongo.Database", database }
            };
            return new List<SectionKeyValues> { new SectionKeyValues(AssetPerformanceManagementService.Name, settings) };
        }

        /// <summary>
        /// Sends an HTTP request as the web server does, with the given privileges.
        /// </summary>
        public HttpResponse Send(HttpMethod method, string path, string body = null, params string[] privileges)
        {
            var request = new HttpRequest
            {
                Method = method,
                Path = path.Split('?')[0],
                QueryString = path.Contains("?") ? path.Substring(path.IndexOf('?')) : string.Empty,
                Body = body,
                Privileges = privileges.Any() ? privileges.ToList() : new List<string> { "Read", "Write" }
            };
            request.Header.Properties["ws_user"] = "admin";
            request.Header.Properties["ws_userId"] = "1";
            var response = Client.PublishSynchronousMessage(request, TimeoutMilliseconds);
            Assert.NotNull(response);
            return response.ToMessage<HttpResponse>();
        }

        /// <summary>
        /// Waits until the service has read the sample systems at start: the last asset it reads,
        /// the DAQ device of bench-pc-02, has its calibration history.
        /// </summary>
        private void WaitForTheSyncAtStart()
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (Send(HttpMethod.HttpGet, "niapm/v1/assets/30227;01D9C8E2;4243;2/history/calibration").Body == null
                && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The body of a response as text.
        /// </summary>
        public static string Text(HttpResponse response)
        {
            return response.Body == null ? string.Empty : Encoding.UTF8.GetString(response.Body);
        }

        public void Dispose()
        {
            Client.Dispose();
            Host.Dispose();
            FileIngestion.Dispose();
            SystemsManagement.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The tests that share the started service. They run one after another, since the service's
    /// and the stand-ins' work queues are shared by every instance on the broker.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
        public const string Name = "Service";
    }
}
