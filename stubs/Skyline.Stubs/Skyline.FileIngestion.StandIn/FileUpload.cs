// Stand-in for the file ingestion service: one file being received, packet by packet.
using System.IO;
using NationalInstruments.Skyline.FileIngestion.FileIngestionMessages;
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.FileIngestion.StandIn
{
    /// <summary>
    /// A file that <see cref="FileIngestionStandIn"/> gave an id and is receiving: the request that
    /// announced it, the name it will be written under and the bytes of its packets so far. Packets
    /// must come numbered 0, 1, 2, ...; the first one out of that order spoils the file, and the
    /// bytes of later packets are not kept.
    /// </summary>
    internal sealed class FileUpload
    {
        private readonly MemoryStream _data = new MemoryStream();
        private int _nextPacketNumber;

        /// <summary>
        /// Starts receiving a file.
        /// </summary>
        /// <param name="id">The id given to the file.</param>
        /// <param name="request">The request that announced the file.</param>
        /// <param name="fileName">The name the file is written under.</param>
        public FileUpload(string id, FileSendRequest request, string fileName)
        {
            Id = id;
            Request = request;
            FileName = fileName;
        }

        /// <summary>
        /// The id given to the file.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The request that announced the file; the completion is routed to its sender.
        /// </summary>
        public FileSendRequest Request { get; }

        /// <summary>
        /// The name the file is written under.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Why the file cannot be stored (a packet missing or repeated); null while all is well.
        /// </summary>
        public Error Error { get; private set; }

        /// <summary>
        /// The number of bytes received so far.
        /// </summary>
        public long Length => _data.Length;

        /// <summary>
        /// Takes the next packet.
        /// </summary>
        /// <returns>Null when the packet came in order; otherwise the error that now spoils the file.</returns>
        public Error Add(FilePacketRoutedMessage packet)
        {
            if (Error != null)
            {
                return Error;
            }

            if (packet.PacketNumber > _nextPacketNumber)
            {
                Error = new Error(FileIngestionStandIn.PacketMissing, _nextPacketNumber.ToString(), Id, packet.PacketNumber.ToString());
                return Error;
            }

            if (packet.PacketNumber < _nextPacketNumber)
            {
                Error = new Error(FileIngestionStandIn.PacketRepeated, packet.PacketNumber.ToString(), Id);
                return Error;
            }

            var data = packet.Data ?? new byte[0];
            _data.Write(data, 0, data.Length);
            _nextPacketNumber++;
            return null;
        }

        /// <summary>
        /// The bytes received so far.
        /// </summary>
        public byte[] ToArray()
        {
            return _data.ToArray();
        }
    }
}
