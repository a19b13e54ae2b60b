/*
 * Sends asset query requests through the shared fixture's bus client, the way another service
 * would, and checks the answers: a query by ids, a query by a minion filter with paging, and a
 * query for file ingestion. The file ingestion test ties two paths together by comparing the file
 * that the request leaves in the fixture's ingestion folder with the CSV report that the HTTP
 * query endpoint returns for the same ids.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Support;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;
using Xunit;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Amqp
{
    /// <summary>
    /// The AMQP requests the service answers, sent over the bus as another service sends them.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class AmqpHandlerTests
    {
        /// <summary>
        /// An asset the fixture's data must hold, because the tests expect exactly this asset back
        /// when they ask for it by id.
        /// </summary>
        private const string SmuId = "31252;01F2A3B4;4243;1";
        private readonly ServiceFixture _service;

        public AmqpHandlerTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Matches only the assets whose MinionId equals the given minion.
        /// </summary>
        private static QueryAssetsFilter OnMinion(string minionId)
        {
            return new QueryAssetsFilter { MinionIdQuery = new FilterQuery<string>("MinionId", minionId, QueryOperator.Equals) };
        }

        /// <summary>
        /// A null answer means none came back within the fixture's timeout, so that is asserted
        /// before the answer is converted.
        /// </summary>
        private AssetPerformanceManagementQueryAssetsResponse Query(AssetPerformanceManagementQueryAssetsRequest request)
        {
            var response = _service.Client.PublishSynchronousMessage(request, ServiceFixture.TimeoutMilliseconds);
            Assert.NotNull(response);
            return response.ToAssetPerformanceManagementQueryAssetsResponse();
        }

        [Fact]
        public void QueryAssetsByIdsIgnoresTheFilterAndPaging()
        {
            // The filter names another minion and Skip is 5, yet the one asset still comes back
            // with a TotalCount of 1, so ids take precedence over both the filter and the paging.
            var response = Query(new AssetPerformanceManagementQueryAssetsRequest { Ids = new List<string> { SmuId }, Filter = OnMinion("bench-pc-02"), Skip = 5 });

            Assert.False(response.HasError);
            Assert.Equal(SmuId, Assert.Single(response.Assets).Id);
            Assert.Equal(1, response.TotalCount);
        }

        [Fact]
        public void QueryAssetsByFilterGivesThePage()
        {
            // Fetches the whole filtered set without paging, as the reference the page is checked
            // against.
            var all = Query(new AssetPerformanceManagementQueryAssetsRequest { Filter = OnMinion("lab-pxi-01") }).Assets;

            var page = Query(new AssetPerformanceManagementQueryAssetsRequest { Filter = OnMinion("lab-pxi-01"), Skip = 1, Take = 2 });

            // More than 3 matches means Skip 1, Take 2 gives a full page of two inside the set;
            // with 4 assets, for example, the page is the second and third.
            Assert.True(all.Count > 3);
            Assert.All(all, a => Assert.Equal("lab-pxi-01", a.Location.MinionId));
            Assert.Equal(all.Skip(1).Take(2).Select(a => a.Id), page.Assets.Select(a => a.Id));
            // TotalCount is the size of the page (2), not the number of all matches.
            Assert.Equal(2, page.TotalCount);
        }

        [Fact]
        public void QueryAssetsForFileIngestionAnswersTheIdOfTheFileWithTheReport()
        {
            // Snapshot of the folder, so that the file added by the request can be found
            // afterwards with Except.
            var before = Directory.GetFiles(_service.FileIngestion.Folder);
            var request = new AssetPerformanceManagementQueryAssetsForFileIngestionRequest { Ids = new List<string> { SmuId } };

            var response = _service.Client.PublishSynchronousMessage(request, ServiceFixture.TimeoutMilliseconds)
                .ToAssetPerformanceManagementQueryAssetsForFileIngestionResponse();

            Assert.False(response.HasError);
            Assert.False(string.IsNullOrEmpty(response.FileId));
            var file = Assert.Single(Directory.GetFiles(_service.FileIngestion.Folder).Except(before));
            // Asks for the same ids as CSV for download; the ingested file must match this body
            // byte for byte.
            var download = _service.Send(HttpMethod.HttpPost, "niapm/v1/query-assets",
                "{\"ids\":[\"" + SmuId + "\"],\"responseFormat\":\"Csv\",\"destination\":\"Download\"}");
            Assert.Equal(download.Body, File.ReadAllBytes(file));
        }
    }
}
