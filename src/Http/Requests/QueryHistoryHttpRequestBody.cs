/*
 * Request body for one item's history selected by Id, reusing the response format, destination,
 * skip and take paging and ordering settings inherited from ResponseFormatQuery, all set once in
 * the constructor.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests
{
    internal class QueryHistoryHttpRequestBody : ResponseFormatQuery
    {
        public QueryHistoryHttpRequestBody(string id, ResponseFormat responseFormat, ResponseDestination destination, int skip, int take, string orderBy, bool orderByDescending)
        {
            Id = id;
            ResponseFormat = responseFormat;
            Destination = destination;
            Skip = skip;
            Take = take;
            OrderBy = orderBy;
            OrderByDescending = orderByDescending;
        }

        public string Id { get; }
    }
}
