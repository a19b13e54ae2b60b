// Stand-in for the message bus library's message base types (NationalInstruments.Skyline.MessageBus).
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// A message on the bus. Its public properties travel as the JSON body; the header travels
    /// beside it.
    /// </summary>
    public abstract class Message
    {
        protected Message()
        {
            Header = new MessageHeader { MessageType = GetType().Name };
        }

        [JsonIgnore]
        public MessageHeader Header { get; set; }

        public Error Error { get; set; }

        [JsonIgnore]
        public bool HasError => Error != null;
    }

    /// <summary>
    /// A request, delivered to one instance of each service that registered for its type.
    /// </summary>
    public abstract class RequestMessage : Message
    {
    }

    /// <summary>
    /// A broadcast, delivered to every subscriber registered for its type.
    /// </summary>
    public abstract class BroadcastMessage : Message
    {
    }

    /// <summary>
    /// A response, sent to the instance that sent the request it is built from.
    /// </summary>
    public abstract class ResponseMessage : Message
    {
        protected ResponseMessage()
        {
        }

        protected ResponseMessage(Message request, Error error = null)
        {
            Header.CorrelationId = request?.Header.CorrelationId;
            Header.Target = request?.Header.Origin;
            Error = error;
        }
    }

    /// <summary>
    /// A message sent to the one instance that sent the message it is built from.
    /// </summary>
    public abstract class RoutedMessage : Message
    {
        protected RoutedMessage()
        {
        }

        protected RoutedMessage(Message routeTo)
        {
            Header.Target = routeTo?.Header.Origin;
        }
    }
}
