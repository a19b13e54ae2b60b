using System.ComponentModel.Composition;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// Factory for the Amqp service communicator.
    /// </summary>
    [Export(typeof(IAmqpServiceCommunicatorFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class AmqpServiceCommunicatorFactory : IAmqpServiceCommunicatorFactory
    {
        /// <summary>
        /// Factory method to create an appropriate AmqpServiceCommunicator.
        /// </summary>
        /// <param name="messageCommunicationWrapper">The wrapper around the message service disassembled into its subscribers.</param>
        /// <returns>The AmqpServiceCommunicator</returns>
        public IAmqpServiceCommunicator CreateAmqpCommunicator(IMessageCommunicationWrapper messageCommunicationWrapper)
        {
            // Each call builds a new communicator from the wrapper's parts, even though this
            // factory itself is a shared MEF export. The wrapper must carry the message service
            // because the communicator needs it alongside both subscribers.
            return new AmqpServiceCommunicator(
                messageCommunicationWrapper.WorkSubscriber, messageCommunicationWrapper.InstanceSubscriber, messageCommunicationWrapper.MessageService);
        }
    }
}
