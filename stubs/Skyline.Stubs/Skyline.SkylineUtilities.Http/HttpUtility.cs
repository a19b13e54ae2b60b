// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// Builds HTTP responses to requests and reads what requests carry.
    /// </summary>
    /// <remarks>
    /// Bodies are written as UTF-8 JSON with camel-case property names (names set by attributes,
    /// dictionary keys and extension data are kept as they are), dates in UTC, and a
    /// "Content-Type: application/json; charset=utf-8" header. A body that is a bus
    /// <see cref="Error"/> is written as {"error": {"name", "code", "message", "args",
    /// "innerErrors"}}, the shape of <see cref="HttpError"/>.
    /// </remarks>
    public static class HttpUtility
    {
        private const string JsonContentType = "application/json; charset=utf-8";

        private const string ContentTypeHeaderName = "Content-Type";

        private static readonly JsonSerializerSettings ResponseSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy
                {
                    ProcessDictionaryKeys = false,
                    OverrideSpecifiedNames = false,
                    ProcessExtensionDataNames = false
                }
            },
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        private static readonly JsonSerializerSettings RequestSerializerSettings = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        private static readonly Encoding BodyEncoding = new UTF8Encoding(false);

        /// <summary>
        /// Creates a response to the request with the given status code and no body.
        /// </summary>
        public static HttpResponse CreateHttpResponse(HttpRequest request, HttpStatusCode statusCode)
        {
            return new HttpResponse(request) { StatusCode = statusCode };
        }

        /// <summary>
        /// Creates a response to the request with the given status code, the given headers and no
        /// body. A header given twice keeps its last value.
        /// </summary>
        public static HttpResponse CreateHttpResponse(HttpRequest request, HttpStatusCode statusCode, IEnumerable<KeyValuePair<string, string>> headers)
        {
            var response = CreateHttpResponse(request, statusCode);
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    response.Headers[header.Key] = header.Value;
                }
            }

            return response;
        }

        /// <summary>
        /// Creates a 200 OK response to the request with the object as its JSON body; a null object
        /// gives no body.
        /// </summary>
        public static HttpResponse CreateHttpResponse(HttpRequest request, object body)
        {
            return CreateHttpResponse(request, body, HttpStatusCode.OK);
        }

        /// <summary>
        /// Creates a response to the request with the given status code and the object as its JSON
        /// body; a null object gives no body.
        /// </summary>
        public static HttpResponse CreateHttpResponse(HttpRequest request, object body, HttpStatusCode statusCode)
        {
            var response = CreateHttpResponse(request, statusCode);
            if (body == null)
            {
                return response;
            }

            var error = body as Error;
            var bodyToWrite = error != null ? new { error = ToHttpError(error) } : body;
            response.Body = BodyEncoding.GetBytes(JsonConvert.SerializeObject(bodyToWrite, ResponseSerializerSettings));
            response.Headers[ContentTypeHeaderName] = JsonContentType;
            return response;
        }

        /// <summary>
        /// The privileges the caller holds, as the web server put them in the request; matched
        /// with regard to case. The collection is a copy.
        /// </summary>
        public static ICollection<string> GetRequestPrivileges(HttpRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return new List<string>(request.Privileges ?? new List<string>());
        }

        /// <summary>
        /// Reads the request's body as JSON of type T. A missing or empty body, text that is not
        /// JSON, JSON of another shape, the JSON literal null, or a T whose construction fails all
        /// give an error with the code <see cref="WebServicesErrorCodes.MalformedJsonRequestBody"/>.
        /// Property names are matched without regard to case, and unknown properties are ignored.
        /// </summary>
        public static DeserializedRequest<T> DeserializeRequest<T>(HttpRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.Body))
            {
                return new DeserializedRequest<T>(new Error(WebServicesErrorCodes.MalformedJsonRequestBody));
            }

            T result;
            try
            {
                result = JsonConvert.DeserializeObject<T>(request.Body, RequestSerializerSettings);
            }
            catch (Exception e) when (!(e is OutOfMemoryException || e is StackOverflowException))
            {
                return new DeserializedRequest<T>(new Error(WebServicesErrorCodes.MalformedJsonRequestBody));
            }

            if (result == null)
            {
                return new DeserializedRequest<T>(new Error(WebServicesErrorCodes.MalformedJsonRequestBody));
            }

            return new DeserializedRequest<T>(result);
        }

        private static HttpError ToHttpError(Error error)
        {
            return new HttpError(error.Name, error.Message, error.Code, new List<string>(error.Args ?? new List<string>()));
        }
    }
}
