using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineUtilities.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Returns a salt runner or creates one, configured to queue Systems Management requests on the
    /// message bus.
    /// </summary>
    internal interface ISaltRunnerFactory
    {
        /// <summary>
        /// Gets the salt runner.
        /// </summary>
        /// <param name="messageCommunicationWrapper">Used for queueing Systems Management requests to message bus.</param>
        /// <param name="traceLogger">Used for logging messages throughout salt runner.</param>
        /// <returns>Configured salt runner.</returns>
        ISaltRunner GetOrCreateSaltRunner(IMessageCommunicationWrapper messageCommunicationWrapper, ITraceLogger traceLogger);
    }
}
