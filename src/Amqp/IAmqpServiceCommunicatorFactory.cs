using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// Defines how an instance of the AmqpServiceCommunicatorFactory interface should create an AMQP service communicator.
    /// </summary>
    internal interface IAmqpServiceCommunicatorFactory
    {
        /// <summary>
        /// Creates an AMQP service communicator.
        /// </summary>
        /// <param name="messageCommunicationWrapper">The wrapper around the message service disassembled into its subscribers.</param>
        /// <returns>The AMQP service communicator.</returns>
        IAmqpServiceCommunicator CreateAmqpCommunicator(IMessageCommunicationWrapper messageCommunicationWrapper);
    }
}
