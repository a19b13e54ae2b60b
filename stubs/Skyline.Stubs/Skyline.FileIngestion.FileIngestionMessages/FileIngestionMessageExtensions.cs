// Stand-in for the file ingestion service's message types (NationalInstruments.Skyline.FileIngestion.FileIngestionMessages).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.FileIngestion.FileIngestionMessages
{
    /// <summary>
    /// Turns a received message into its typed file ingestion message.
    /// </summary>
    public static class FileIngestionMessageExtensions
    {
        /// <summary>
        /// Reads the message as a <see cref="FileSendRequest"/>.
        /// </summary>
        public static FileSendRequest ToFileSendRequest(this GenericMessage message) => message.ToMessage<FileSendRequest>();

        /// <summary>
        /// Reads the message as a <see cref="FileSendResponse"/>.
        /// </summary>
        public static FileSendResponse ToFileSendResponse(this GenericMessage message) => message.ToMessage<FileSendResponse>();

        /// <summary>
        /// Reads the message as a <see cref="FilePacketRoutedMessage"/>.
        /// </summary>
        public static FilePacketRoutedMessage ToFilePacketRoutedMessage(this GenericMessage message) => message.ToMessage<FilePacketRoutedMessage>();
    }
}
