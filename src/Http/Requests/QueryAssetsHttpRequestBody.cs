/*
 * Request body that combines the paging, ordering and format settings of a GetAssetsQuery with an
 * id list and a QueryAssetsFilter. The nested builder collects these pieces through chained With
 * calls and copies the query's values field by field when Build runs.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests
{
    internal class QueryAssetsHttpRequestBody : GetAssetsQuery
    {
        public QueryAssetsHttpRequestBody(IEnumerable<string> ids, bool calibratableOnly, ResponseFormat responseFormat, ResponseDestination destination, int skip, int take, string orderBy, bool orderByDescending, QueryAssetsFilter filter)
        {
            // Skip, Take and the other settings set here are inherited from GetAssetsQuery; only
            // Ids and Filter are declared in this class.
            Ids = ids;
            CalibratableOnly = calibratableOnly;
            ResponseFormat = responseFormat;
            Destination = destination;
            Skip = skip;
            Take = take;
            OrderBy = orderBy;
            OrderByDescending = orderByDescending;
            Filter = filter;
        }

        public IEnumerable<string> Ids { get; }
        public QueryAssetsFilter Filter { get; }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        public class Builder
        {
            private IEnumerable<string> _ids;
            private GetAssetsQuery _getAssetsQuery;
            private QueryAssetsFilter _filter;

            public QueryAssetsHttpRequestBody Build()
            {
                // Build reads every setting from the query given to WithAssetFilterQuery, so that
                // method must be called first or this throws NullReferenceException; ids and
                // filter may stay null. Values are copied now, so later changes to the query
                // object do not reach the built body.
                return new QueryAssetsHttpRequestBody(_ids, _getAssetsQuery.CalibratableOnly, _getAssetsQuery.ResponseFormat, _getAssetsQuery.Destination, _getAssetsQuery.Skip, _getAssetsQuery.Take, _getAssetsQuery.OrderBy, _getAssetsQuery.OrderByDescending, _filter);
            }

            public Builder WithIds(IEnumerable<string> ids)
            {
                _ids = ids;
                return this;
            }

            public Builder WithAssetFilterQuery(GetAssetsQuery getAssetsQuery)
            {
                _getAssetsQuery = getAssetsQuery;
                return this;
            }

            public Builder WithFilter(QueryAssetsFilter filter)
            {
                _filter = filter;
                return this;
            }
        }
    }
}
