// Stand-in for the file ingestion service's message types (NationalInstruments.Skyline.FileIngestion.FileIngestionMessages).
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.FileIngestion.FileIngestionMessages
{
    /// <summary>
    /// Tells the sender of a file that the file ingestion service has received its last packet
    /// and stored it, or why it could not (then <see cref="Message.Error"/> is set). It goes to
    /// the instance that sent the message it is built from.
    /// </summary>
    public class FileCompleteRoutedMessage : RoutedMessage
    {
        /// <summary>
        /// Reports a file stored.
        /// </summary>
        /// <param name="routeTo">A message from the file's sender, such as its last packet or its
        /// <see cref="FileSendRequest"/>.</param>
        /// <param name="id">The file's id.</param>
        public FileCompleteRoutedMessage(Message routeTo, string id)
            : base(routeTo)
        {
            Id = id;
        }

        /// <summary>
        /// Reports a file that could not be stored.
        /// </summary>
        /// <param name="routeTo">A message from the file's sender, such as its last packet or its
        /// <see cref="FileSendRequest"/>.</param>
        /// <param name="id">The file's id.</param>
        /// <param name="error">Why the file could not be stored.</param>
        public FileCompleteRoutedMessage(Message routeTo, string id, Error error)
            : base(routeTo)
        {
            Id = id;
            Error = error;
        }

        /// <summary>
        /// The file's id.
        /// </summary>
        [JsonProperty]
        public string Id { get; private set; }
    }
}
