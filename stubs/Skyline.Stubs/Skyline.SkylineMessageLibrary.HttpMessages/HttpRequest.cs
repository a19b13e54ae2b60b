// Stand-in for the HTTP message types (NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages).
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages
{
    /// <summary>
    /// An HTTP request that the web server received and hands to the service that owns its path,
    /// as a request on the bus. The service answers it with an <see cref="HttpResponse"/> built
    /// from it.
    /// </summary>
    /// <remarks>
    /// The web server fills in what it received (method, path, query string, body) and
    /// what the sign-in told it about the caller: the caller's privileges in
    /// <see cref="Privileges"/>, and the user's name and id in the message header's properties
    /// under "ws_user" and "ws_userId".
    /// </remarks>
    public class HttpRequest : RequestMessage
    {
        private List<string> _privileges = new List<string>();

        /// <summary>
        /// Creates an empty GET request; the web server sets the properties.
        /// </summary>
        public HttpRequest()
        {
        }

        /// <summary>
        /// The request's method.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public HttpMethod Method { get; set; }

        /// <summary>
        /// The path of the request's URL as received, still escaped, without the query string,
        /// for example "/niapm/v1/assets/123". The leading slash may be left off.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The query string of the request's URL as received, still escaped, without the leading
        /// '?', for example "skip=0&amp;take=10"; null or empty when there is none.
        /// </summary>
        public string QueryString { get; set; }

        /// <summary>
        /// The request's body as text; null or empty when it has none.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// The privileges the signed-in caller holds for this service, for example "Read" and
        /// "Write". Setting null leaves an empty list.
        /// </summary>
        public List<string> Privileges
        {
            get { return _privileges; }
            set { _privileges = value ?? new List<string>(); }
        }
    }
}
