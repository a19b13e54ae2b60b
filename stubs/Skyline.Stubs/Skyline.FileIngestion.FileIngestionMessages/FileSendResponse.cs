// Stand-in for the file ingestion service's message types (NationalInstruments.Skyline.FileIngestion.FileIngestionMessages).
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.FileIngestion.FileIngestionMessages
{
    /// <summary>
    /// The answer to a <see cref="FileSendRequest"/>: the id the file ingestion service gave the
    /// file, or why it refused it. Packets of the file are routed with this response, so they
    /// reach the instance that sent it.
    /// </summary>
    public class FileSendResponse : ResponseMessage
    {
        [JsonConstructor]
        private FileSendResponse()
        {
        }

        /// <summary>
        /// Answers a request with the id given to the file.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="id">The id given to the file.</param>
        public FileSendResponse(FileSendRequest request, string id)
            : base(request)
        {
            Id = id;
        }

        /// <summary>
        /// The id given to the file; null when the request was refused.
        /// </summary>
        [JsonProperty]
        public string Id { get; private set; }
    }
}
