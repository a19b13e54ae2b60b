// Stand-in for the message bus library's wait for a response (NationalInstruments.Skyline.MessageBus).
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// A synchronous call of <see cref="MessageService.PublishSynchronousMessage"/> waiting for its
    /// response; completed with the response, or with null when the service closes.
    /// </summary>
    internal sealed class PendingResponse : TaskCompletionSource<GenericMessage>
    {
        /// <summary>
        /// Creates the wait for the response to a request of the given type.
        /// </summary>
        public PendingResponse(string requestType)
            : base(TaskCreationOptions.RunContinuationsAsynchronously)
        {
            RequestType = requestType;
        }

        /// <summary>
        /// The type of the request; a message of this type is never taken as its response.
        /// </summary>
        public string RequestType { get; }
    }
}
