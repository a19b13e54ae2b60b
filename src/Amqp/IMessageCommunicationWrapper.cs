using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// Defines a wrapper around the MessageService and its subscribers.
    /// </summary>
    internal interface IMessageCommunicationWrapper
    {
        /// <summary>
        /// Gets the MessageService.
        /// </summary>
        MessageService MessageService { get; }

        /// <summary>
        /// Gets the work subscriber.
        /// </summary>
        IMessageSubscriber WorkSubscriber { get; }

        /// <summary>
        /// Gets the instance subscriber.
        /// </summary>
        IMessageSubscriber InstanceSubscriber { get; }
    }
}
