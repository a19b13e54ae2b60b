// Stand-in for the web services utilities (NationalInstruments.Skyline.SkylineUtilities.WebServices).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineUtilities.WebServices
{
    /// <summary>
    /// An error as an HTTP body shows it: the error's full name, numeric code, message and the
    /// arguments of the message, optionally the resource it is about, and the errors it is made
    /// of.
    /// </summary>
    public class HttpError
    {
        private List<string> _args = new List<string>();
        private List<HttpError> _innerErrors = new List<HttpError>();

        /// <summary>
        /// Creates an error without a resource and without inner errors.
        /// </summary>
        /// <param name="name">The error's full name, "Category.Name".</param>
        /// <param name="message">The error's message, with its arguments filled in.</param>
        /// <param name="code">The error's numeric code.</param>
        /// <param name="args">The arguments of the message; null gives an empty list.</param>
        public HttpError(string name, string message, int code, List<string> args)
        {
            Name = name;
            Message = message;
            Code = code;
            Args = args;
        }

        /// <summary>
        /// The error's full name, "Category.Name".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The error's numeric code.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// The error's message, with its arguments filled in.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The arguments of the message. Setting null leaves an empty list.
        /// </summary>
        public List<string> Args
        {
            get { return _args; }
            set { _args = value ?? new List<string>(); }
        }

        /// <summary>
        /// The kind of resource the error is about; left out of the JSON when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceType { get; set; }

        /// <summary>
        /// The id of the resource the error is about; left out of the JSON when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceId { get; set; }

        /// <summary>
        /// The errors this one is made of, in order. Setting null leaves an empty list.
        /// </summary>
        public List<HttpError> InnerErrors
        {
            get { return _innerErrors; }
            set { _innerErrors = value ?? new List<HttpError>(); }
        }
    }
}
