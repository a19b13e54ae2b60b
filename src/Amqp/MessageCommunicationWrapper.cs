using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// Wrapper around the MessageService.
    /// Necessary because the factory method for IAmqpServiceCommunicator in MessageBus.Dlls 1.1 doesn't contain the MessageService, when it does in reality.
    /// </summary>
    internal class MessageCommunicationWrapper : IMessageCommunicationWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageCommunicationWrapper"/> class.
        /// </summary>
        /// <param name="messageService">The MessageService.</param>
        /// <param name="workSubscriber">The work subscriber.</param>
        /// <param name="instanceSubscriber">The instance subscriber.</param>
        public MessageCommunicationWrapper(MessageService messageService, IMessageSubscriber workSubscriber, IMessageSubscriber instanceSubscriber)
        {
            // All three values are stored as passed, without validation, so a null here only
            // surfaces later when a consumer reads it. The communicator factory reads all three
            // properties.
            MessageService = messageService;
            WorkSubscriber = workSubscriber;
            InstanceSubscriber = instanceSubscriber;
        }

        /// <summary>
        /// Gets the MessageService.
        /// </summary>
        /// <value>The MessageService.</value>
        public MessageService MessageService { get; }

        /// <summary>
        /// Gets the work subscriber.
        /// </summary>
        /// <value>The work subscriber.</value>
        public IMessageSubscriber WorkSubscriber { get; }
        /// <summary>
        /// Gets the instance subscriber.
        /// </summary>
        /// <value>The instance subscriber.</value>
        public IMessageSubscriber InstanceSubscriber { get; }
    }
}
