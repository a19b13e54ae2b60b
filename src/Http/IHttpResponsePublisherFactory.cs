using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    /// <summary>
    /// Defines how an instance of the HttpResponsePublisherFactory interface should create an instance of the IHttpResponsePublisher interface.
    /// </summary>
    internal interface IHttpResponsePublisherFactory
    {
        /// <summary>
        /// Gets or creates an instance of the IHttpResponsePublisher interface.
        /// </summary>
        /// <param name="messageService">The MessageService object.</param>
        /// <returns>An instance of the IHttpResponsePublisher interface.</returns>
        IHttpResponsePublisher CreateHttpResponsePublisher(MessageService messageService);
    }
}
