/*
 * Exported to MEF as one shared factory instance, yet each call builds a new HttpResponsePublisher
 * bound to the MessageService passed in.
 */
using NationalInstruments.Skyline.MessageBus;
using System.ComponentModel.Composition;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    [Export(typeof(IHttpResponsePublisherFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class HttpResponsePublisherFactory : IHttpResponsePublisherFactory
    {
        public IHttpResponsePublisher CreateHttpResponsePublisher(MessageService messageService)
        {
            return new HttpResponsePublisher(messageService);
        }
    }
}
