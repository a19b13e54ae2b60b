/*
 * Builds any BaseQuery subtype from a route match by constructing it and letting its ParseFromUri
 * override read the query parameters.
 */
using NationalInstruments.Skyline.SkylineUtilities.Http;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal class QueryCreator
    {
        internal static T CreateQueryFromUri<T>(RouteMatch routeMatch)
            where T : BaseQuery, new()
        {
            var query = new T();
            query.ParseFromUri(routeMatch.UriTemplateMatch);

            return query;
        }
    }
}
