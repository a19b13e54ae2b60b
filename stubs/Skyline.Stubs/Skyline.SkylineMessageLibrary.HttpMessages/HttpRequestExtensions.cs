// Stand-in for the HTTP message types (NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages
{
    /// <summary>
    /// Turns a received message into its typed HTTP message.
    /// </summary>
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// Reads the message as an <see cref="HttpRequest"/>.
        /// </summary>
        public static HttpRequest ToHttpRequest(this GenericMessage message) => message.ToMessage<HttpRequest>();
    }
}
