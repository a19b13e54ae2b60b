// Stand-in for the message bus library's service communicator interface (NationalInstruments.Skyline.MessageBus.Interfaces).
using System;

namespace NationalInstruments.Skyline.MessageBus.Interfaces
{
    /// <summary>
    /// What a service handler needs of the bus: callbacks on the service's work queue, responses
    /// and broadcasts.
    /// </summary>
    public interface IAmqpServiceCommunicator
    {
        /// <summary>
        /// Registers a callback for a message type on the service's work queue (one instance of
        /// the service gets each request).
        /// </summary>
        void RegisterWorkCallbackForMessage(Type messageType, Action<GenericMessage> callback);

        /// <summary>
        /// Sends a response to the instance that sent the request it was built from.
        /// </summary>
        void PublishResponse(ResponseMessage response);

        /// <summary>
        /// Sends a broadcast to every queue registered for its type.
        /// </summary>
        void PublishBroadcast(Message message);

        /// <summary>
        /// Sends a request and waits up to the timeout for its response; null when none came.
        /// </summary>
        GenericMessage PublishSynchronousMessage(Message message, int timeoutMilliseconds);
    }
}
