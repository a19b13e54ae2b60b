// Stand-in for the message bus library's service communicator (NationalInstruments.Skyline.MessageBus).
using System;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// A service's work queue and message service seen through
    /// <see cref="IAmqpServiceCommunicator"/>: callbacks go on the work queue, messages go out
    /// through the message service (whose instance queue gets the responses).
    /// </summary>
    public class AmqpServiceCommunicator : IAmqpServiceCommunicator
    {
        private readonly IMessageSubscriber _workSubscriber;
        private readonly MessageService _messageService;

        /// <summary>
        /// Wraps a service's subscribers and message service.
        /// </summary>
        /// <param name="workSubscriber">The service's work queue.</param>
        /// <param name="instanceSubscriber">The instance queue of <paramref name="messageService"/>;
        /// nothing the communicator does uses it, since responses arrive there by themselves.</param>
        /// <param name="messageService">The message service that publishes.</param>
        public AmqpServiceCommunicator(
            IMessageSubscriber workSubscriber, IMessageSubscriber instanceSubscriber, MessageService messageService)
        {
            _workSubscriber = workSubscriber ?? throw new ArgumentNullException(nameof(workSubscriber));
            _messageService = messageService ?? throw new ArgumentNullException(nameof(messageService));
        }

        /// <summary>
        /// Registers a callback for a message type on the work queue.
        /// </summary>
        public void RegisterWorkCallbackForMessage(Type messageType, Action<GenericMessage> callback)
        {
            _workSubscriber.RegisterCallback(messageType, callback);
        }

        /// <summary>
        /// Sends a response through the message service.
        /// </summary>
        public void PublishResponse(ResponseMessage response)
        {
            _messageService.PublishResponse(response);
        }

        /// <summary>
        /// Sends a broadcast through the message service.
        /// </summary>
        public void PublishBroadcast(Message message)
        {
            _messageService.PublishBroadcast(message);
        }

        /// <summary>
        /// Sends a request through the message service and waits up to the timeout for its
        /// response; null when none came.
        /// </summary>
        public GenericMessage PublishSynchronousMessage(Message message, int timeoutMilliseconds)
        {
            return _messageService.PublishSynchronousMessage(message, timeoutMilliseconds);
        }
    }
}
