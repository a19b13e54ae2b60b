// Stand-in for the file ingestion service's message types (NationalInstruments.Skyline.FileIngestion.FileIngestionMessages).
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.FileIngestion.FileIngestionMessages
{
    /// <summary>
    /// Starts sending a file to the file ingestion service: carries the file's metadata. The
    /// service answers it with a <see cref="FileSendResponse"/> holding the id it gave the file;
    /// the sender then sends the file's bytes in <see cref="FilePacketRoutedMessage"/>s routed to
    /// the instance that answered.
    /// </summary>
    public class FileSendRequest : RequestMessage
    {
        [JsonConstructor]
        private FileSendRequest()
        {
        }

        /// <summary>
        /// Creates the request.
        /// </summary>
        /// <param name="properties">The file's metadata, for example its name under "Name".</param>
        /// <param name="notifyWhenComplete">Whether the file ingestion service sends a
        /// <see cref="FileCompleteRoutedMessage"/> back once it has stored the file.</param>
        public FileSendRequest(Dictionary<string, string> properties, bool notifyWhenComplete)
        {
            Properties = properties ?? new Dictionary<string, string>();
            NotifyWhenComplete = notifyWhenComplete;
        }

        /// <summary>
        /// The file's metadata by key, for example "Name" (the file's name) and the sender's own
        /// keys.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, string> Properties { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// Whether the file ingestion service sends a <see cref="FileCompleteRoutedMessage"/> to
        /// the sender once it has received the last packet and stored the file (or failed to).
        /// </summary>
        [JsonProperty]
        public bool NotifyWhenComplete { get; private set; }
    }
}
