// Stand-in for the file ingestion service's message types (NationalInstruments.Skyline.FileIngestion.FileIngestionMessages).
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.FileIngestion.FileIngestionMessages
{
    /// <summary>
    /// The file ingestion service's receipt for a <see cref="FilePacketRoutedMessage"/>: the
    /// packet was taken, or why not (an unknown file id, a packet out of order).
    /// </summary>
    public class FilePacketResponse : ResponseMessage
    {
        /// <summary>
        /// Confirms a packet.
        /// </summary>
        /// <param name="packet">The packet answered.</param>
        public FilePacketResponse(FilePacketRoutedMessage packet)
            : base(packet)
        {
            Id = packet?.Id;
            PacketNumber = packet?.PacketNumber ?? 0;
        }

        /// <summary>
        /// Refuses a packet.
        /// </summary>
        /// <param name="packet">The packet answered.</param>
        /// <param name="error">Why it was refused.</param>
        public FilePacketResponse(FilePacketRoutedMessage packet, Error error)
            : base(packet, error)
        {
            Id = packet?.Id;
            PacketNumber = packet?.PacketNumber ?? 0;
        }

        /// <summary>
        /// The file's id.
        /// </summary>
        [JsonProperty]
        public string Id { get; private set; }

        /// <summary>
        /// The number of the packet answered.
        /// </summary>
        [JsonProperty]
        public int PacketNumber { get; private set; }
    }
}
