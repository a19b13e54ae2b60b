// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// Sends each HTTP request to the handler of the route whose method and URI template it
    /// matches, and gives back the handler's response.
    /// </summary>
    /// <remarks>
    /// Templates are System.UriTemplate templates relative to the root of the web server, such as
    /// "niapm/v{version}/assets/{id}"; a leading slash and a trailing slash of the request's path
    /// are ignored, and literal text is compared as the runtime's UriTemplate does (under Mono
    /// with regard to case). Bound variables are unescaped; the query string's parameters are in
    /// the match's QueryParameters. The request's path and query string are matched against the
    /// routes in the order they were added, and the first route with the request's method wins. A
    /// path no route matches gives 404 Not Found; a path that only routes of other methods match
    /// gives 405 Method Not Allowed with an "Allow" header. A route whose template has a
    /// "{version}" variable only matches a whole number from 1 up to the router's highest
    /// version; any other version gives 404 Not Found. A handler that throws or gives no response
    /// gives 500 Internal Server Error with a
    /// <see cref="WebServicesErrorCodes.InternalServerError"/> error body.
    /// </remarks>
    public class HttpRouter
    {
        private const string VersionVariableName = "version";

        private static readonly Uri BaseAddress = new Uri("http://localhost/");

        private readonly ITraceLogger _traceLogger;
        private readonly TracePoint _tracePoint;
        private readonly int _maxRouteVersion;
        private readonly List<Route> _routes = new List<Route>();
        private readonly object _routesLock = new object();

        /// <summary>
        /// Creates a router without routes.
        /// </summary>
        /// <param name="traceLogger">Gets a line for each request and each failed handler; may be null.</param>
        /// <param name="maxRouteVersion">The highest number a "v{version}" segment may hold.</param>
        public HttpRouter(ITraceLogger traceLogger, int maxRouteVersion)
        {
            _traceLogger = traceLogger;
            _tracePoint = traceLogger?.MakeTracePoint(nameof(HttpRouter));
            _maxRouteVersion = maxRouteVersion;
        }

        /// <summary>
        /// Adds a route: requests with the method whose URI matches the template go to the handler.
        /// </summary>
        /// <exception cref="ArgumentNullException">The template or the handler is null.</exception>
        /// <exception cref="FormatException">The template is not a valid URI template.</exception>
        public void AddRoute(HttpMethod method, string uriTemplate, Func<HttpRequest, RouteMatch, HttpResponse> handler)
        {
            if (uriTemplate == null)
            {
                throw new ArgumentNullException(nameof(uriTemplate));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            var route = new Route(method, uriTemplate, handler);
            lock (_routesLock)
            {
                _routes.Add(route);
            }
        }

        /// <summary>
        /// Finds the request's route, runs its handler and gives back the response; never null.
        /// </summary>
        /// <exception cref="ArgumentNullException">The request is null.</exception>
        public HttpResponse ExecuteRoute(HttpRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var response = RunRoute(request);
            var query = (request.QueryString ?? string.Empty).TrimStart('?');
            Log($"{request.Method} {request.Path}{(query.Length == 0 ? string.Empty : "?" + query)} -> {(int)response.StatusCode}");
            return response;
        }

        private HttpResponse RunRoute(HttpRequest request)
        {
            Uri requestUri;
            if (!TryCreateRequestUri(request, out requestUri))
            {
                return HttpUtility.CreateHttpResponse(request, HttpStatusCode.NotFound);
            }

            Route route = null;
            UriTemplateMatch match = null;
            var otherMethods = new List<HttpMethod>();
            lock (_routesLock)
            {
                foreach (var candidate in _routes)
                {
                    var candidateMatch = candidate.Template.Match(BaseAddress, requestUri);
                    if (candidateMatch == null)
                    {
                        continue;
                    }

                    if (candidate.Method != request.Method)
                    {
                        otherMethods.Add(candidate.Method);
                        continue;
                    }

                    route = candidate;
                    match = candidateMatch;
                    break;
                }
            }

            if (route == null)
            {
                if (otherMethods.Count == 0)
                {
                    return HttpUtility.CreateHttpResponse(request, HttpStatusCode.NotFound);
                }

                var allow = string.Join(", ", otherMethods.Distinct().Select(ToHttpMethodName));
                return HttpUtility.CreateHttpResponse(
                    request,
                    HttpStatusCode.MethodNotAllowed,
                    new[] { new KeyValuePair<string, string>("Allow", allow) });
            }

            int version;
            if (!TryGetVersion(match, out version))
            {
                return HttpUtility.CreateHttpResponse(request, HttpStatusCode.NotFound);
            }

            try
            {
                var response = route.Handler(request, new RouteMatch(match, version));
                if (response == null)
                {
                    return CreateInternalServerErrorResponse(request, "the handler gave no response");
                }

                return response;
            }
            catch (Exception e)
            {
                _traceLogger?.Error($"The handler of {request.Method} {request.Path} failed: {e}");
                return CreateInternalServerErrorResponse(request, e.Message);
            }
        }

        private static bool TryCreateRequestUri(HttpRequest request, out Uri requestUri)
        {
            var path = (request.Path ?? string.Empty).Trim('/');
            var query = (request.QueryString ?? string.Empty).TrimStart('?');
            var relative = query.Length == 0 ? path : path + "?" + query;
            return Uri.TryCreate(BaseAddress, relative, out requestUri);
        }

        /// <summary>
        /// A template without a version variable has version 0; one with it must hold a whole
        /// number from 1 to the highest version.
        /// </summary>
        private bool TryGetVersion(UriTemplateMatch match, out int version)
        {
            version = 0;
            var versionText = match.BoundVariables[VersionVariableName];
            if (versionText == null)
            {
                return true;
            }

            return int.TryParse(versionText, NumberStyles.None, CultureInfo.InvariantCulture, out version)
                && version >= 1
                && version <= _maxRouteVersion;
        }

        private static HttpResponse CreateInternalServerErrorResponse(HttpRequest request, string reason)
        {
            return HttpUtility.CreateHttpResponse(
                request,
                new Error(WebServicesErrorCodes.InternalServerError, reason),
                HttpStatusCode.InternalServerError);
        }

        private static string ToHttpMethodName(HttpMethod method)
        {
            switch (method)
            {
                case HttpMethod.HttpGet:
                    return "GET";
                case HttpMethod.HttpPost:
                    return "POST";
                case HttpMethod.HttpPut:
                    return "PUT";
                case HttpMethod.HttpPatch:
                    return "PATCH";
                case HttpMethod.HttpDelete:
                    return "DELETE";
                default:
                    return method.ToString();
            }
        }

        private void Log(string message)
        {
            if (_tracePoint != null)
            {
                _traceLogger.Log(_tracePoint, message);
            }
        }
    }
}
