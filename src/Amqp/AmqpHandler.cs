/*
 * Answers two asset query requests that arrive over the message bus, publishing one response for
 * each. The constructor stores its collaborators and registers both callbacks, so requests can
 * reach the handlers as soon as construction finishes. Each handler turns the GenericMessage into
 * a typed request and builds a pagination query with defaults filled in. It then looks up by ids
 * when any are given, or otherwise by filter plus pagination. Asset queries are mapped into
 * message models. File ingestion queries become a report file that is sent for ingestion. An
 * OperationException in either handler becomes an error response, so the requester still gets a
 * reply.
 */
using System;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion;
using NationalInstruments.Skyline.AssetPerformanceManagement.Mappers;
using NationalInstruments.Skyline.AssetPerformanceManagement.Report;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// AmqpHandler handles the request messages for the backend AMQP.
    /// </summary>
    /// <seealso cref="NationalInstruments.Skyline.AssetPerformanceManagement.Amqp.IAmqpHandler" />
    internal class AmqpHandler : IAmqpHandler, IDisposable
    {
        private readonly IAmqpServiceCommunicator _amqpServiceCommunicator;
        private readonly IMappingCoordinator _mappingCoordinator;
        private readonly IAssetsFacade _assetsFacade;
        private readonly IReportFacade _reportFacade;
        private readonly IFileIngestionFacade _fileIngestionFacade;
        /// <summary>
        /// Set by Dispose(bool) so that later Dispose calls do nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AmqpHandler" /> class.
        /// </summary>
        /// <param name="assetsFacade">The assets facade object.</param>
        /// <param name="reportFacade">The report facade object.</param>
        /// <param name="fileIngestionFacade">The FileIngestion facade object.</param>
        /// <param name="amqpServiceCommunicator">The AMQP service communicator.</param>
        /// <param name="mappingCoordinator">The mapping coordinator.</param>
        public AmqpHandler(
            IAssetsFacade assetsFacade, IReportFacade reportFacade, IFileIngestionFacade fileIngestionFacade, IAmqpServiceCommunicator
                amqpServiceCommunicator, IMappingCoordinator mappingCoordinator)
        {
            _assetsFacade = assetsFacade;
            _reportFacade = reportFacade;
            _fileIngestionFacade = fileIngestionFacade;
            _amqpServiceCommunicator = amqpServiceCommunicator;
            _mappingCoordinator = mappingCoordinator;
            // Registration runs inside the constructor, so all fields must be assigned before this
            // call.
            RegisterCallbacks();
        }

        private void RegisterCallbacks()
        {
            // Binds each request message type to its handler. Incoming messages of that type are
            // then given to the matching method.
            _amqpServiceCommunicator.RegisterWorkCallbackForMessage(
                typeof(SkylineMessageLibrary.AssetPerformanceManagementMessages.AssetPerformanceManagementQueryAssetsRequest), HandleQueryAssets);
            _amqpServiceCommunicator.RegisterWorkCallbackForMessage(
                typeof(SkylineMessageLibrary.AssetPerformanceManagementMessages.AssetPerformanceManagementQueryAssetsForFileIngestionRequest),
                HandleQueryAssetsForFileIngestion);
        }

        /// <summary>
        /// Answers a query-assets request with mapped asset models and their count, or with an
        /// error.
        /// </summary>
        private void HandleQueryAssets(GenericMessage message)
        {
            // Conversion happens before the try so that the request is in scope for building the
            // error response in the catch.
            var request = message.ToAssetPerformanceManagementQueryAssetsRequest();

            try
            {
                var assetIds = request.Ids;
                // The pagination query is built on both paths, but only the filter branch uses it.
                PaginationQuery paginationQuery = CreatePaginationQuery(
                    request.Skip, request.Take, request.OrderBy, request.OrderByDescending);

                // A null id list and an empty one both take the filter path. For example, Ids =
                // null or [] uses Filter and paging, while ["a"] uses the id lookup.
                var assetModels = assetIds?.Any() == true ?
                    _assetsFacade.GetAssets(assetIds) :
                    _assetsFacade.GetAssets(request.Filter, paginationQuery);

                var messageAssetModels = _mappingCoordinator.Map<Asset.Model.AssetModel,
                    SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.AssetModel>(assetModels).ToList();
                // The count passed is the length of the mapped list itself, not a separately
                // queried total.
                var response = new SkylineMessageLibrary.AssetPerformanceManagementMessages.AssetPerformanceManagementQueryAssetsResponse(
                    request, messageAssetModels, messageAssetModels.Count);
                _amqpServiceCommunicator.PublishResponse(response);
            }
            catch (OperationException e)
            {
                var response = new SkylineMessageLibrary.AssetPerformanceManagementMessages.AssetPerformanceManagementQueryAssetsResponse(
                    request, new Error(e.Error));
                _amqpServiceCommunicator.PublishResponse(response);
            }
        }

        /// <summary>
        /// Replaces each missing value with its PaginationQuery default. For example, Skip = null
        /// and Take = 5 give DefaultSkip and 5. OrderBy is passed through unchanged, even if null.
        /// </summary>
        private PaginationQuery CreatePaginationQuery(int? requestSkip, int? requestTake, string requestOrderBy, bool? requestOrderByDescending)
        {
            return PaginationQuery.CreatePaginationQueryFilter(
                requestSkip ?? PaginationQuery.DefaultSkip,
                requestTake ?? PaginationQuery.DefaultTake,
                requestOrderBy,
                requestOrderByDescending ?? PaginationQuery.DefaultOrderByDescending);
        }

        /// <summary>
        /// Builds an assets report from the same id-or-filter choice as HandleQueryAssets, then
        /// sends the report to file ingestion. The reply carries the new file id or an error.
        /// </summary>
        private void HandleQueryAssetsForFileIngestion(GenericMessage message)
        {
            var request = message.ToAssetPerformanceManagementQueryAssetsForFileIngestionRequest();

            try
            {
                var assetIds = request.Ids;
                PaginationQuery paginationQuery = CreatePaginationQuery(
                    request.Skip, request.Take, request.OrderBy, request.OrderByDescending);
                var reportFile = assetIds?.Any() == true ?
                    _reportFacade.GetAssetsReport(assetIds) :
                    _reportFacade.GetAssetsReport(request.Filter, paginationQuery);

                // A non-null Error means ingestion failed. Otherwise the out id identifies the
                // created file.
                var error = _fileIngestionFacade.SendToFileIngestion(
                    reportFile.Content, reportFile.Name, out var id);
                // The two response constructors carry either the error or the id, never both.
                var response = error != null ?
                    new SkylineMessageLibrary.AssetPerformanceManagementMessages.AssetPerformanceManagementQueryAssetsForFileIngestionResponse(
                        request, error) :
                    new SkylineMessageLibrary.AssetPerformanceManagementMessages.AssetPerformanceManagementQueryAssetsForFileIngestionResponse(
                        request, id);

                _amqpServiceCommunicator.PublishResponse(response);
            }
            catch (OperationException e)
            {
                var response = new SkylineMessageLibrary.AssetPerformanceManagementMessages.AssetPerformanceManagementQueryAssetsForFileIngestionResponse(
                    request, new Error(e.Error));
                _amqpServiceCommunicator.PublishResponse(response);
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="AmqpHandler" />.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: managed cleanup runs through Dispose(true).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless, so the facade is disposed at most once.
            if (_disposed)
            {
                return;
            }

            // Only the managed path touches the facade; a false argument skips it.
            if (disposing)
            {
                // The handler treats the injected file ingestion facade as owned. The mapping
                // coordinator, communicator and other facades are left alone.
                _fileIngestionFacade?.Dispose();
            }

            _disposed = true;
        }
    }
}
