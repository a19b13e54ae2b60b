/*
 * Publishes HTTP response messages through the MessageService handed to the constructor; the
 * publisher neither creates nor disposes that service, so its lifetime stays with the caller.
 */
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    internal class HttpResponsePublisher : IHttpResponsePublisher
    {
        private readonly MessageService _messageService;

        public HttpResponsePublisher(MessageService messageService)
        {
            _messageService = messageService;
        }

        public void PublishHttpResponse(HttpResponse responseMessage)
        {
            _messageService.PublishResponse(responseMessage);
        }
    }
}
