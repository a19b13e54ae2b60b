// Stand-in for the message bus library's untyped message (NationalInstruments.Skyline.MessageBus).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// A message as it arrives: its header and JSON body. The ToXxx extension methods turn it into
    /// its typed message.
    /// </summary>
    public class GenericMessage
    {
        public static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        public GenericMessage(MessageHeader header, string body)
        {
            Header = header;
            Body = body;
        }

        public MessageHeader Header { get; }

        public string Body { get; }

        public string MessageType => Header.MessageType;

        public Error Error => JObject.Parse(Body)["Error"]?.ToObject<Error>();

        public bool HasError => Error != null;

        /// <summary>
        /// Builds the generic form of a typed message.
        /// </summary>
        public static GenericMessage FromMessage(Message message)
        {
            return new GenericMessage(message.Header, JsonConvert.SerializeObject(message, SerializerSettings));
        }

        /// <summary>
        /// Reads the body as the typed message T and hands it the header.
        /// </summary>
        public T ToMessage<T>() where T : Message
        {
            var message = JsonConvert.DeserializeObject<T>(Body, SerializerSettings);
            message.Header = Header;
            return message;
        }
    }
}
