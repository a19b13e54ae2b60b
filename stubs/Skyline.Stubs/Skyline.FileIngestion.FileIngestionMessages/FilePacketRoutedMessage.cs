// Stand-in for the file ingestion service's message types (NationalInstruments.Skyline.FileIngestion.FileIngestionMessages).
using System.Linq;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.FileIngestion.FileIngestionMessages
{
    /// <summary>
    /// One piece of a file's bytes, sent to the file ingestion instance that gave the file its id.
    /// Packets are numbered from 0; the one marked last ends the file (it may be empty). The
    /// receiver answers each packet with a <see cref="FilePacketResponse"/>, so a sender can wait
    /// for one.
    /// </summary>
    public class FilePacketRoutedMessage : RoutedMessage
    {
        [JsonConstructor]
        private FilePacketRoutedMessage()
        {
        }

        /// <summary>
        /// Creates a packet.
        /// </summary>
        /// <param name="routeTo">The answer that gave the file its id; the packet goes to the
        /// instance that sent it.</param>
        /// <param name="id">The file's id.</param>
        /// <param name="packetNumber">The packet's number, from 0.</param>
        /// <param name="isLast">Whether this is the file's last packet.</param>
        /// <param name="data">The packet's bytes; they are copied, so the caller may reuse the
        /// buffer.</param>
        public FilePacketRoutedMessage(FileSendResponse routeTo, string id, int packetNumber, bool isLast, byte[] data)
            : base(routeTo)
        {
            Id = id;
            PacketNumber = packetNumber;
            IsLast = isLast;
            Data = data?.ToArray() ?? new byte[0];
        }

        /// <summary>
        /// The file's id.
        /// </summary>
        [JsonProperty]
        public string Id { get; private set; }

        /// <summary>
        /// The packet's number, from 0.
        /// </summary>
        [JsonProperty]
        public int PacketNumber { get; private set; }

        /// <summary>
        /// Whether this is the file's last packet.
        /// </summary>
        [JsonProperty]
        public bool IsLast { get; private set; }

        /// <summary>
        /// The packet's bytes; base64 in JSON.
        /// </summary>
        [JsonProperty]
        public byte[] Data { get; private set; } = new byte[0];
    }
}
