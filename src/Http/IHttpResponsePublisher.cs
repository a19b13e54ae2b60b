using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    /// <summary>
    /// Defines how an instance the of HttpResponsePublisher interface should publish responses to HTTP requests.
    /// </summary>
    internal interface IHttpResponsePublisher
    {
        /// <summary>
        /// Publishes an HTTP response.
        /// </summary>
        /// <param name="responseMessage">The response message.</param>
        void PublishHttpResponse(HttpResponse responseMessage);
    }
}
