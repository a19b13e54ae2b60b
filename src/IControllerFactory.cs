using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement
{
    /// <summary>
    /// Defines a factory that creates the controller components of the service.
    /// </summary>
    internal interface IControllerFactory : IDisposable
    {
        /// <summary>
        /// Gets or creates the HTTP controller instance.
        /// </summary>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="messageCommunicationWrapper">The message wrapper around the MessageService disassembled into its subscribers.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>The HTTP controller.</returns>
        IAssetPerformanceManagementHttpController GetOrCreateHttpController(
            IServiceSettings serviceSettings,
            IMessageCommunicationWrapper messageCommunicationWrapper,
            ITraceLogger traceLogger);

        /// <summary>
        /// Gets or creates the AMQP handler instance.
        /// </summary>
        /// <param name="serviceSettings">The service settings.</param>
        /// <param name="messageCommunicationWrapper">The message wrapper around the MessageService disassembled into its subscribers.</param>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>The AMQP handler.</returns>
        IAmqpHandler GetOrCreateAmqpHandler(
            IServiceSettings serviceSettings,
            IMessageCommunicationWrapper messageCommunicationWrapper,
            ITraceLogger traceLogger);
    }
}
