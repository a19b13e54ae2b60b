// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
using System;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// What the router found for a request: the template match, with the path's bound variables
    /// and the query string's parameters, and the API version the path named.
    /// </summary>
    public class RouteMatch
    {
        /// <summary>
        /// Creates a match.
        /// </summary>
        /// <param name="uriTemplateMatch">The match of the route's template against the request.</param>
        /// <param name="version">The number in the path's "v{version}" segment; 0 when the route has none.</param>
        public RouteMatch(UriTemplateMatch uriTemplateMatch, int version)
        {
            UriTemplateMatch = uriTemplateMatch ?? throw new ArgumentNullException(nameof(uriTemplateMatch));
            Version = version;
        }

        /// <summary>
        /// The match of the route's template against the request's URI: BoundVariables holds the
        /// path's variables (unescaped), QueryParameters the query string's parameters.
        /// </summary>
        public UriTemplateMatch UriTemplateMatch { get; }

        /// <summary>
        /// The number in the path's "v{version}" segment; 0 when the route has none.
        /// </summary>
        public int Version { get; }
    }
}
