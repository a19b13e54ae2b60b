// Stand-in for the HTTP message types (NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages).
using System;
using System.Collections.Generic;
using System.Net;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages
{
    /// <summary>
    /// The answer to an <see cref="HttpRequest"/>: the status code, headers and body the web
    /// server sends back to the caller. It goes to the instance that sent the request.
    /// </summary>
    public class HttpResponse : ResponseMessage
    {
        /// <summary>
        /// Creates an empty 200 OK response to the given request.
        /// </summary>
        public HttpResponse(HttpRequest request)
            : base(request)
        {
            StatusCode = HttpStatusCode.OK;
        }

        [JsonConstructor]
        private HttpResponse()
        {
        }

        /// <summary>
        /// The HTTP status code; in JSON it is written as its number.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// The response's headers by name; names are matched without regard to case.
        /// </summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The response's body as bytes (UTF-8 text for a JSON body); null when it has none. In
        /// JSON it is written as base64.
        /// </summary>
        public byte[] Body { get; set; }
    }
}
