using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.MessageBus.Interfaces;
namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Returns a shared metadata synchronizer or creates one; requests are queued on the message
    /// bus through the given wrapper.
    /// </summary>
    internal interface IMetadataSynchronizerFactory
    {
        /// <summary>
        /// Gets a metadata synchronizer.
        /// </summary>
        /// <param name="messageCommunicationWrapper">Used for queueing Systems Management requests to message bus.</param>
        /// <param name="traceLogger">Used for logging messages throughout metadata synchronizer.</param>
        /// <returns>Initialized metadata synchronizer.</returns>
        IMetadataSynchronizer GetOrCreateMetadataSynchronizer(
            IMessageCommunicationWrapper messageCommunicationWrapper,
            ITraceLogger traceLogger);
    }
}
