// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
using System;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// One route of an <see cref="HttpRouter"/>: a method, a URI template and the handler of the
    /// requests that match both.
    /// </summary>
    internal class Route
    {
        /// <summary>
        /// Creates a route. The template is made without UriTemplate's ignoreTrailingSlash, which
        /// under Mono stops any URI with a query string from matching; the router drops a trailing
        /// slash from the path instead.
        /// </summary>
        public Route(HttpMethod method, string template, Func<HttpRequest, RouteMatch, HttpResponse> handler)
        {
            Method = method;
            Template = new UriTemplate(template);
            Handler = handler;
        }

        /// <summary>
        /// The method the route answers.
        /// </summary>
        public HttpMethod Method { get; }

        /// <summary>
        /// The route's template, relative to the service's base address.
        /// </summary>
        public UriTemplate Template { get; }

        /// <summary>
        /// Handles a matching request.
        /// </summary>
        public Func<HttpRequest, RouteMatch, HttpResponse> Handler { get; }
    }
}
