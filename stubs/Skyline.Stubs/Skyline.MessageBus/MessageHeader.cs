// Stand-in for the message bus library's message header (NationalInstruments.Skyline.MessageBus).
using System.Collections.Generic;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// What travels beside a message's JSON body: its type and the addresses that route it.
    /// </summary>
    public class MessageHeader
    {
        /// <summary>
        /// The name of the message's class; the routing key of requests and broadcasts.
        /// </summary>
        public string MessageType { get; set; }

        /// <summary>
        /// Ties a response to its request.
        /// </summary>
        public string CorrelationId { get; set; }

        /// <summary>
        /// The instance queue of the sender; responses and routed messages go there.
        /// </summary>
        public string Origin { get; set; }

        /// <summary>
        /// The instance queue a response or routed message is sent to.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Named values that travel with the message, such as the web server's user.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
