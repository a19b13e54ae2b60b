/*
 * Exposes the asset performance management service over HTTP. It maps versioned "niapm" routes to
 * handlers that check the route id, query string or JSON body and then call the asset,
 * calibration, availability, policy, report and file ingestion facades. Each incoming request goes
 * to a dispatcher as a work item. Inside it the router picks the handler, and the response is
 * handed to a publisher rather than returned to the caller. Handlers turn facade
 * OperationExceptions and parse failures into 400 responses that carry an error code, while the
 * metadata update and availability comparison report partial failures inside a 200 body. Disposing
 * the controller releases the dispatcher and the file ingestion facade.
 */
using System;
using System.Collections.Generic;
using System.Net;
using NationalInstruments.Internal;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http.Headers;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http.Responses;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies;
using NationalInstruments.Skyline.AssetPerformanceManagement.Policies.Model;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;
using NationalInstruments.Skyline.SkylineUtilities;
using NationalInstruments.Skyline.SkylineUtilities.Http;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.Shared.Helper;
using System.Linq;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Report;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;
using ErrorCode = NationalInstruments.Skyline.MessageBus.ErrorCode;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    /// <summary>
    /// Every handler has the (HttpRequest, RouteMatch) to HttpResponse shape the router expects.
    /// None of them publishes anything; each only returns a response to the work item built in
    /// HandleHttpRequest.
    /// </summary>
    internal class AssetPerformanceManagementHttpController : IAssetPerformanceManagementHttpController, IDisposable
    {
        private readonly HttpRouter _httpRouter;
        /// <summary>
        /// Created and owned by this controller, which disposes it; every request's routing and
        /// publishing is handed to it.
        /// </summary>
        private readonly BackgroundRequestDispatcher _workDispatcher;
        /// <summary>
        /// Receives every response the router produces, because HandleHttpRequest itself returns
        /// nothing.
        /// </summary>
        private readonly IHttpResponsePublisher _httpResponsePublisher;
        private readonly IAssetsFacade _assetsFacade;
        private readonly ICalibratableAssetsFacade _calibratableAssetsFacade;
        private readonly IFileIngestionFacade _fileIngestionFacade;
        private readonly IServicePolicyFacade _servicePolicyFacade;
        private readonly IAssetAvailabilityFacade _assetAvailabilityFacade;
        /// <summary>
        /// Builds the asset, calibration history and location history report files.
        /// GetReportHttpResponse then decides whether a file goes back in the response body or to
        /// file ingestion.
        /// </summary>
        private readonly IReportFacade _reportFacade;

        /// <summary>
        /// Guards Dispose(bool) so that repeated calls release the owned dispatcher and facade only
        /// once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Highest version given to the router and the only one HandleHttpGetVersion answers. The
        /// root and version endpoints describe only V1Operations, so raising this alone would not
        /// list a new version there.
        /// </summary>
        public const int MaxRouteVersion = 1;

        /// <summary>
        /// Header property holding the caller's user name. HandleHttpPostExternalCalibration
        /// rejects requests without it and passes it on with the inserted calibration.
        /// </summary>
        private const string WebServiceUserNamePropertyName = "ws_user";

        /// <summary>
        /// Header property holding the caller's user id, required and passed on alongside the user
        /// name.
        /// </summary>
        private const string WebServiceUserIdPropertyName = "ws_userId";

        /// <summary>
        /// Only the facades and publisher are kept; the trace logger is handed to the router and
        /// not stored.
        /// </summary>
        public AssetPerformanceManagementHttpController(IAssetsFacade assetsFacade, ICalibratableAssetsFacade calibratableAssetsFacade, IFileIngestionFacade fileIngestionFacade, IServicePolicyFacade servicePolicyFacade, IAssetAvailabilityFacade assetAvailabilityFacade, IReportFacade reportFacade, ITraceLogger traceLogger, IHttpResponsePublisher httpResponsePublisher)
        {
            _workDispatcher = new BackgroundRequestDispatcher();

            _assetsFacade = assetsFacade;
            _calibratableAssetsFacade = calibratableAssetsFacade;
            _fileIngestionFacade = fileIngestionFacade;
            _servicePolicyFacade = servicePolicyFacade;
            _assetAvailabilityFacade = assetAvailabilityFacade;
            _reportFacade = reportFacade;
            _httpResponsePublisher = httpResponsePublisher;
            // The router has to exist before routes can be added to it, which is why registration
            // is the last step.
            _httpRouter = new HttpRouter(traceLogger, MaxRouteVersion);
            RegisterHttpRoutes(_httpRouter);
        }

        public void HandleHttpRequest(HttpRequest httpRequest)
        {
            // The request is captured in the closure, so routing, the facade calls and publishing
            // all run inside the work item given to the dispatcher. This method does no work on
            // the request itself.
            _workDispatcher.DoWork(() =>
            {
                var httpResponse = _httpRouter.ExecuteRoute(httpRequest);
                // Publishes whatever the router returned, including the 400 and 404 responses the
                // handlers build.
                _httpResponsePublisher.PublishHttpResponse(httpResponse);
            });
        }

        private void RegisterHttpRoutes(HttpRouter httpRouter)
        {
            // A null router is reported as an invalid operation rather than an argument error.
            if (httpRouter == null)
            {
                throw new InvalidOperationException("The HTTP Router cannot be null");
            }

            // "{version}" is parsed into RouteMatch.Version, and per-asset routes read "{id}" from
            // BoundVariables. One path can be registered for several methods, as with calibration
            // history (GET and POST) and policies (GET and PATCH).
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm", HandleHttpGetRoot);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}", HandleHttpGetVersion);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}/assets", HandleHttpGetAssets);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}/assets/{id}", HandleHttpGetAssetByIdentifier);
            httpRouter.AddRoute(HttpMethod.HttpPatch, "niapm/v{version}/assets/{id}/metadata", HandleHttpUpdateMetadata);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}/asset-summary", HandleHttpGetAssetSummary);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}/calibratable-asset-summary", HandleHttpGetCalibratableAssetSummary);
            httpRouter.AddRoute(HttpMethod.HttpPost, "niapm/v{version}/query-assets", HandleHttpQueryAssets);
            httpRouter.AddRoute(HttpMethod.HttpPost, "niapm/v{version}/delete-assets", HandleHttpDeleteAssets);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}/assets/{id}/history/availability", HandleHttpGetAssetAvailability);
            httpRouter.AddRoute(HttpMethod.HttpPost, "niapm/v{version}/compare-assets-availability", HandleHttpPostCompareAssetsAvailability);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}/assets/{id}/history/calibration", HandleHttpGetCalibrationHistory);
            // Same path as the GET above, but POST inserts a calibration entry instead of reading
            // the history.
            httpRouter.AddRoute(HttpMethod.HttpPost, "niapm/v{version}/assets/{id}/history/calibration", HandleHttpPostExternalCalibration);
            httpRouter.AddRoute(HttpMethod.HttpPost, "niapm/v{version}/assets/{id}/history/query-calibration", HandleHttpQueryCalibrationHistory);
            httpRouter.AddRoute(HttpMethod.HttpPost, "niapm/v{version}/assets/{id}/history/query-location", HandleHttpQueryLocationHistory);
            httpRouter.AddRoute(HttpMethod.HttpPost, "niapm/v{version}/assets/{id}/history/delete-calibrations", HandleHttpDeleteCalibrations);
            httpRouter.AddRoute(HttpMethod.HttpGet, "niapm/v{version}/policies", HandleHttpGetAssetPolicy);
            httpRouter.AddRoute(HttpMethod.HttpPatch, "niapm/v{version}/policies", HandleHttpPatchAssetPolicy);
        }

        private HttpResponse HandleHttpGetRoot(HttpRequest request, RouteMatch routeMatch)
        {
            var response = GenerateRootEndpointResponse(request);

            return HttpUtility.CreateHttpResponse(request, response);
        }

        /// <summary>
        /// The reported version is the assembly's file version, and the request's privileges are
        /// passed to V1Operations under the single "v1" key.
        /// </summary>
        private static RootEndpointResponse GenerateRootEndpointResponse(HttpRequest request)
        {
            var privileges = HttpUtility.GetRequestPrivileges(request);
            var versionDictionary = new Dictionary<string, object>
            {
                { "v1", new V1Operations(privileges) }
            };

            return new RootEndpointResponse() { Version = NIAssemblyInfo.FileVersion, VersionDictionary = versionDictionary };
        }

        private HttpResponse HandleHttpGetVersion(HttpRequest request, RouteMatch routeMatch)
        {
            // Any version other than exactly MaxRouteVersion gets a 404 here, so with a maximum of
            // 1, "niapm/v2" or "niapm/v0" yields NotFound.
            if (routeMatch.Version != MaxRouteVersion)
            {
                return HttpUtility.CreateHttpResponse(request, HttpStatusCode.NotFound);
            }

            return HttpUtility.CreateHttpResponse(request, new V1Operations(HttpUtility.GetRequestPrivileges(request)));
        }

        private HttpResponse HandleHttpGetAssets(HttpRequest request, RouteMatch routeMatch)
        {
            // Query parsing is kept apart from the facade call. Conversion failures then map to
            // GetAssetsFailed, while facade errors keep their own code.
            GetAssetsQuery getAssetsQuery;
            try
            {
                getAssetsQuery = QueryCreator.CreateQueryFromUri<GetAssetsQuery>(routeMatch);
            }
            catch (Exception e) when (IsQueryParseException(e))
            {
                // Only the exception types listed in IsQueryParseException become a 400 here; any
                // other exception from the query creator is not caught.
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetAssetsFailed);
            }

            try
            {
                // A query is either inline (assets returned in the body) or a report. One that is
                // neither gets the same code as a parse failure, and the report call sits inside
                // the try so its OperationExceptions are caught too.
                if (getAssetsQuery.IsInlineRequest())
                {
                    return GetAssetsHttpResponse(request, getAssetsQuery);
                }
                else if (getAssetsQuery.IsReportRequest())
                {
                    // The GET route has no id list, so the report facade receives an empty
                    // collection of ids.
                    return GetAssetsReportHttpResponse(request, getAssetsQuery.CalibratableOnly, Enumerable.Empty<string>(), getAssetsQuery.Destination);
                }
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetAssetsFailed);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        /// <summary>
        /// These four types count as a malformed query string. Any other type, such as
        /// NullReferenceException, fails the exception filters that call this and propagates.
        /// </summary>
        private static bool IsQueryParseException(Exception e)
        {
            return e is InvalidCastException || e is FormatException || e is ArgumentException || e is OverflowException;
        }

        private HttpResponse GetAssetsHttpResponse(HttpRequest request, GetAssetsQuery query)
        {
            // CalibratableOnly picks the calibratable facade, and either facade receives the whole
            // query object.
            var assets = query.CalibratableOnly
                ? _calibratableAssetsFacade.GetCalibratableAssets(query)
                : _assetsFacade.GetAssets(query);
            return HttpUtility.CreateHttpResponse(request, new AssetsResponse(assets));
        }

        private HttpResponse HandleHttpGetAssetByIdentifier(HttpRequest request, RouteMatch routeMatch)
        {
            var assetIdentifier = routeMatch.UriTemplateMatch.BoundVariables["id"];
            // An invalid id maps to GetAssetsFailed here, while the metadata and
            // delete-calibrations handlers use InvalidAssetIdentifier.
            if (!ValidationUtilities.IsAssetIdValid(assetIdentifier))
            {
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetAssetsFailed);
            }

            try
            {
                var asset = _assetsFacade.GetAssetByIdentifier(assetIdentifier);
                // A null asset from the facade means 404 with no error body, not a 400.
                return asset != null
                    ? HttpUtility.CreateHttpResponse(request, asset)
                    : HttpUtility.CreateHttpResponse(request, HttpStatusCode.NotFound);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpUpdateMetadata(HttpRequest request, RouteMatch routeMatch)
        {
            var assetIdentifier = routeMatch.UriTemplateMatch.BoundVariables["id"];
            if (!ValidationUtilities.IsAssetIdValid(assetIdentifier))
            {
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.InvalidAssetIdentifier);
            }

            try
            {
                // Existence is checked before the body is parsed, so an unknown asset gives 404
                // even when its body is malformed.
                var existing = _assetsFacade.GetAssetByIdentifier(assetIdentifier);
                if (existing == null)
                {
                    return HttpUtility.CreateHttpResponse(request, HttpStatusCode.NotFound);
                }
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }

            // Body failures are reported through HasError rather than exceptions, and Result is
            // read only after that check.
            var requestBody = HttpUtility.DeserializeRequest<UpdateAssetMetadataRequestBody>(request);
            if (requestBody.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var keywords = requestBody.Result.Keywords;
            var properties = requestBody.Result.Properties;

            try
            {
                var error = _assetsFacade.UpdateMetadataForAsset(assetIdentifier, keywords, properties);

                // A returned ErrorModel is not a failure status. It is converted, with its nested
                // inner errors, into an HttpError and sent with 200, while no error yields 204
                // with no body.
                if (error != null)
                {
                    var response = new UpdateMetadataErrorsResponse(GetHttpErrorFromErrorModel(error));
                    return HttpUtility.CreateHttpResponse(request, response, HttpStatusCode.OK);
                }
                return HttpUtility.CreateHttpResponse(request, HttpStatusCode.NoContent);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpGetCalibrationHistory(HttpRequest request, RouteMatch routeMatch)
        {
            var assetId = routeMatch.UriTemplateMatch.BoundVariables["id"];
            if (!ValidationUtilities.IsAssetIdValid(assetId))
            {
                // Invalid ids and pagination parse failures both map to
                // GetCalibrationHistoryFailed, so the code does not say which part was wrong.
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetCalibrationHistoryFailed);
            }

            PaginationQuery paginationQuery;
            try
            {
                paginationQuery = QueryCreator.CreateQueryFromUri<PaginationQuery>(routeMatch);
            }
            catch (Exception e) when (IsQueryParseException(e))
            {
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetCalibrationHistoryFailed);
            }

            try
            {
                var calibrationHistories = _calibratableAssetsFacade.GetCalibrationHistoryForAsset(assetId, paginationQuery);
                // An empty history gives 204 rather than a 200 with an empty list.
                return calibrationHistories.Any() ? HttpUtility.CreateHttpResponse(request, new CalibrationHistoryResponse(calibrationHistories)) : HttpUtility.CreateHttpResponse(request, HttpStatusCode.NoContent);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        /// <summary>
        /// assetIds is empty when called from the GET assets route and is the body's Ids when
        /// called from query-assets. calibratableOnly chooses which report builder runs.
        /// </summary>
        private HttpResponse GetAssetsReportHttpResponse(HttpRequest request, bool calibratableOnly, IEnumerable<string> assetIds, ResponseDestination destination)
        {
            var reportFile = calibratableOnly ? _reportFacade.GetCalibratedAssetsReport(assetIds) : _reportFacade.GetAssetsReport(assetIds);

            return GetReportHttpResponse(request, destination, reportFile);
        }

        private HttpResponse GetReportHttpResponse(HttpRequest request, ResponseDestination destination, ReportFile reportFile)
        {
            // Download returns the raw report content with a filename header. FileService uploads
            // the content and returns the new file id, and any other destination falls through to
            // the 400 below.
            switch (destination)
            {
                case ResponseDestination.Download:
                    var customHeaders = HttpHeaderHelper.CreateHeader(HttpHeaderHelper.Filename, reportFile.Name);
                    var httpResponse = HttpUtility.CreateHttpResponse(request, HttpStatusCode.OK, customHeaders.ToEnumerable());
                    httpResponse.Body = reportFile.Content;
                    return httpResponse;
                case ResponseDestination.FileService:
                    string fileId;
                    // fileId is used only when no error comes back. An ingestion error is returned
                    // as the body with 500, the only 500 this controller builds.
                    var sendToFileIngestionError = _fileIngestionFacade.SendToFileIngestion(reportFile.Content, reportFile.Name, out fileId);
                    if (sendToFileIngestionError != null)
                    {
                        return HttpUtility.CreateHttpResponse(request, sendToFileIngestionError, HttpStatusCode.InternalServerError);
                    }
                    return HttpUtility.CreateHttpResponse(request, new SendToFileIngestionResponse(fileId));
            }

            // Reached for any destination other than the two cases. Calibration and location
            // history reports also get GetAssetsReportFailed here.
            return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetAssetsReportFailed);
        }

        /// <summary>
        /// Every 400 this controller produces is built here, wrapping the code in an Error body.
        /// </summary>
        private static HttpResponse HandleBadRequestWithError(HttpRequest request, ErrorCode error)
        {
            return HttpUtility.CreateHttpResponse(request, new Error(error), HttpStatusCode.BadRequest);
        }

        private HttpResponse HandleHttpGetAssetSummary(HttpRequest request, RouteMatch routeMatch)
        {
            try
            {
                // The count object from the facade is serialized as returned, with no shaping
                // here.
                var assetsCount = _assetsFacade.GetAssetsCount();
                return HttpUtility.CreateHttpResponse(request, assetsCount);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpGetCalibratableAssetSummary(HttpRequest request, RouteMatch routeMatch)
        {
            try
            {
                var assetsCount = _calibratableAssetsFacade.GetCalibratableAssetsCount();
                return HttpUtility.CreateHttpResponse(request, assetsCount);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpQueryAssets(HttpRequest request, RouteMatch routeMatch)
        {
            var deserializedRequest = HttpUtility.DeserializeRequest<QueryAssetsHttpRequestBody>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var queryAssetsHttpRequestBody = deserializedRequest.Result;

            try
            {
                // Inline queries always use the general asset facade with the body's Filter and
                // the body itself. CalibratableOnly only chooses the builder when a report is
                // requested.
                if (queryAssetsHttpRequestBody.IsInlineRequest())
                {
                    var assets = _assetsFacade.GetAssets(queryAssetsHttpRequestBody.Filter, queryAssetsHttpRequestBody);
                    return HttpUtility.CreateHttpResponse(request, new AssetsResponse(assets));
                }
                else if (queryAssetsHttpRequestBody.IsReportRequest())
                {
                    return GetAssetsReportHttpResponse(request, queryAssetsHttpRequestBody.CalibratableOnly, queryAssetsHttpRequestBody.Ids, queryAssetsHttpRequestBody.Destination);
                }

                // A body that asks for neither inline results nor a report is answered as
                // malformed JSON.
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpPostExternalCalibration(HttpRequest request, RouteMatch routeMatch)
        {
            var assetId = routeMatch.UriTemplateMatch.BoundVariables["id"];
            string userName;
            string userId;
            // The checks short-circuit in order, so an invalid id fails before the header
            // properties are read. userName and userId are only definitely assigned once all three
            // checks pass.
            if (!ValidationUtilities.IsAssetIdValid(assetId) ||
                !request.Header.Properties.TryGetValue(WebServiceUserNamePropertyName, out userName) ||
                !request.Header.Properties.TryGetValue(WebServiceUserIdPropertyName, out userId))
            {
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.InsertCalibrationEntryFailed);
            }

            var deserializedRequest = HttpUtility.DeserializeRequest<PostExternalCalibrationHttpRequestBody>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var externalCalibration = deserializedRequest.Result.ExternalCalibration;

            try
            {
                _calibratableAssetsFacade.InsertNonNICalibrationInformation(assetId, externalCalibration, userName, userId);
                // Success is 201 with no body, so the new entry's id is not returned.
                return HttpUtility.CreateHttpResponse(request, HttpStatusCode.Created);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpQueryCalibrationHistory(HttpRequest request, RouteMatch routeMatch)
        {
            var deserializedRequest = HttpUtility.DeserializeRequest<QueryHistoryHttpRequestBody>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var queryHistoryHttpRequestBody = deserializedRequest.Result;

            // Only report requests are served, and the asset id comes from the body's Id, not the
            // "{id}" route segment. Any other body is answered as malformed JSON.
            if (queryHistoryHttpRequestBody.IsReportRequest())
            {
                return GetCalibrationHistoryReportHttpResponse(request, queryHistoryHttpRequestBody.Id, queryHistoryHttpRequestBody.Destination);
            }

            return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
        }

        private HttpResponse GetCalibrationHistoryReportHttpResponse(HttpRequest request, string assetId, ResponseDestination destination)
        {
            // The facade call and destination handling share this try, so OperationExceptions from
            // report building or file ingestion become a 400.
            try
            {
                var reportFile = _reportFacade.GetCalibrationHistoryReport(assetId);
                return GetReportHttpResponse(request, destination, reportFile);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpQueryLocationHistory(HttpRequest request, RouteMatch routeMatch)
        {
            var deserializedRequest = HttpUtility.DeserializeRequest<QueryHistoryHttpRequestBody>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var queryHistoryHttpRequestBody = deserializedRequest.Result;

            // Same flow as the calibration history query, but builds the location history report.
            if (queryHistoryHttpRequestBody.IsReportRequest())
            {
                return GetLocationHistoryReportHttpResponse(request, queryHistoryHttpRequestBody.Id, queryHistoryHttpRequestBody.Destination);
            }

            return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
        }

        private HttpResponse GetLocationHistoryReportHttpResponse(HttpRequest request, string assetId, ResponseDestination destination)
        {
            try
            {
                var reportFile = _reportFacade.GetLocationHistoryReport(assetId);
                return GetReportHttpResponse(request, destination, reportFile);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpDeleteAssets(HttpRequest request, RouteMatch routeMatch)
        {
            var deserializedRequest = HttpUtility.DeserializeRequest<DeleteAssetsHttpRequestBody>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var deleteAssetsHttpRequestBody = deserializedRequest.Result;

            try
            {
                // Ids go to the facade as given, and success is a 200 with no body.
                _assetsFacade.DeleteMultipleAssets(deleteAssetsHttpRequestBody.Ids);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }

            return HttpUtility.CreateHttpResponse(request, HttpStatusCode.OK);
        }

        private HttpResponse HandleHttpGetAssetAvailability(HttpRequest request, RouteMatch routeMatch)
        {
            var assetId = routeMatch.UriTemplateMatch.BoundVariables["id"];

            if (!ValidationUtilities.IsAssetIdValid(assetId))
            {
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetAssetAvailabilityFailed);
            }
            
            AssetAvailabilityFilterQuery filter;
            try
            {
                // Granularity, start date and end date are all read from the query string, and
                // parse failures map to GetAssetAvailabilityFailed.
                filter = QueryCreator.CreateQueryFromUri<AssetAvailabilityFilterQuery>(routeMatch);
            }
            catch (Exception e) when (IsQueryParseException(e))
            {
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.GetAssetAvailabilityFailed);
            }

            try
            {
                // The interval is built inside the try, so an OperationException from its
                // construction also becomes a 400.
                var interval = new GranularInterval(filter.Granularity, filter.StartDate, filter.EndDate);
                var assetAvailability = _assetAvailabilityFacade.GetAssetAvailabilityForIntervals(assetId, interval);

                return HttpUtility.CreateHttpResponse(request, assetAvailability);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpPostCompareAssetsAvailability(HttpRequest request, RouteMatch routeMatch)
        {
            var deserializedRequest = HttpUtility.DeserializeRequest<CompareAssetsAvailabilityHttpRequestBody>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var requestBody = deserializedRequest.Result;

            var assetIds = requestBody.AssetIds;
            var startDate = requestBody.StartDate;
            var endDate = requestBody.EndDate;

            try
            {
                // The comparison always uses granularity None with the body's start and end dates,
                // whatever the assets' own settings.
                var interval = new GranularInterval(AssetAvailabilityGranularity.None, startDate, endDate);
                var assetsAvailableTimes = _assetAvailabilityFacade.GetAvailabilityForAssetsInInterval(assetIds, interval);

                // The facade result carries per-asset times and an optional error. A null error
                // becomes a null HttpError, so the response is 200 in both cases.
                var platformError = assetsAvailableTimes.Error;
                var httpError = GetHttpErrorFromErrorModel(platformError);

                var response = new AvailabilityComparisonPartialSuccessResponse(assetsAvailableTimes.Result, httpError);

                return HttpUtility.CreateHttpResponse(request, response, HttpStatusCode.OK);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpError GetHttpErrorFromErrorModel(ErrorModel errorModel)
        {
            // Null-checked entry point; CreateHttpErrorFromErrorModel and CreateInnerErrors assume
            // a non-null model.
            return errorModel == null ? null : CreateHttpErrorFromErrorModel(errorModel);
        }

        private HttpError CreateHttpErrorFromErrorModel(ErrorModel errorModel)
        {
            var errorName = errorModel.ErrorCode.ToString();
            // A missing numeric code becomes -1, so an ErrorCode whose NumericCode is null yields
            // an HttpError with numeric code -1.
            var numericCode = errorModel.ErrorCode.NumericCode.GetValueOrDefault(-1);
            var errorMessage = errorModel.Message;
            var errorArguments = errorModel.Args;

            // Args is copied into a list, and inner errors are converted through the recursive
            // helper below.
            return new HttpError(errorName, errorMessage, numericCode, errorArguments.ToList())
            {
                ResourceType = errorModel.ResourceType,
                ResourceId = errorModel.ResourceId,
                InnerErrors = CreateInnerErrors(errorModel)
            };
        }

        private List<HttpError> CreateInnerErrors(ErrorModel errorModel)
        {
            // Mutually recursive with CreateHttpErrorFromErrorModel, so the HttpError tree mirrors
            // the model's nesting. A model with no inner errors yields an empty list rather than
            // null.
            var innerErrors = new List<HttpError>();
            foreach (var errorModelInnerError in errorModel.InnerErrors)
            {
                var innerError = CreateHttpErrorFromErrorModel(errorModelInnerError);
                innerErrors.Add(innerError);
            }

            return innerErrors;
        }

        private HttpResponse HandleHttpGetAssetPolicy(HttpRequest request, RouteMatch routeMatch)
        {
            try
            {
                var servicePolicy = _servicePolicyFacade.GetServicePolicy();
                return HttpUtility.CreateHttpResponse(request, servicePolicy);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpPatchAssetPolicy(HttpRequest request, RouteMatch routeMatch)
        {
            var deserializedRequest = HttpUtility.DeserializeRequest<ServicePolicy>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }
            var updatedServicePolicy = deserializedRequest.Result;

            try
            {
                // The facade answers false for a policy it rejects, which becomes a 400 with
                // InvalidRequestForUpdateServicePolicy, and true becomes 204.
                bool isValidRequest = _servicePolicyFacade.UpdateServicePolicy(updatedServicePolicy);
                return isValidRequest
                    ? HttpUtility.CreateHttpResponse(request, HttpStatusCode.NoContent)
                    : HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.InvalidRequestForUpdateServicePolicy);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
        }

        private HttpResponse HandleHttpDeleteCalibrations(HttpRequest request, RouteMatch routeMatch)
        {
            var assetIdentifier = routeMatch.UriTemplateMatch.BoundVariables["id"];
            if (!ValidationUtilities.IsAssetIdValid(assetIdentifier))
            {
                return HandleBadRequestWithError(request, AssetPerformanceManagementServiceErrorCodes.InvalidAssetIdentifier);
            }

            try
            {
                // Same existence check as the metadata update, so an unknown asset gives 404
                // before the body is read.
                var existing = _assetsFacade.GetAssetByIdentifier(assetIdentifier);
                if (existing == null)
                {
                    return HttpUtility.CreateHttpResponse(request, HttpStatusCode.NotFound);
                }
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }

            var deserializedRequest = HttpUtility.DeserializeRequest<DeleteCalibrationsHttpRequestBody>(request);
            if (deserializedRequest.HasError)
            {
                return HandleBadRequestWithError(request, WebServicesErrorCodes.MalformedJsonRequestBody);
            }

            var requestBody = deserializedRequest.Result;
            try
            {
                _calibratableAssetsFacade.DeleteMultipleCalibrations(assetIdentifier, requestBody.CalibrationIds);
            }
            catch (OperationException e)
            {
                return HandleBadRequestWithError(request, e.Error);
            }
            catch (AggregateException exception)
            {
                // An AggregateException is answered with a body listing each inner exception's
                // message. It uses the overload without an explicit status code, not a 400.
                var response = new DeleteCalibrationsErrorsHttpResponse(exception.InnerExceptions.Select(error => error.Message));
                return HttpUtility.CreateHttpResponse(request, response);
            }
            // Success is 200 with no body.
            return HttpUtility.CreateHttpResponse(request, HttpStatusCode.OK);
        }

        public void Dispose()
        {
            // Finalization is suppressed because all cleanup happens in Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The file ingestion facade passed to the constructor is disposed here, so callers
                // should not use it after this; the other facades are left alone, and the
                // null-conditional call tolerates a null facade.
                _workDispatcher.Dispose();
                _fileIngestionFacade?.Dispose();
            }
            // Set only after the resources are released, so later calls return at the guard above.
            _disposed = true;
        }
    }
}
