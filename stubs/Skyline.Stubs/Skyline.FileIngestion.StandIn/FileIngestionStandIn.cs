// Stand-in for the file ingestion service: takes files sent over the message bus and writes them to a folder.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.FileIngestion.FileIngestionMessages;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.FileIngestion.StandIn
{
    /// <summary>
    /// The file ingestion service as its senders see it, on the message bus as service
    /// <see cref="ServiceName"/>:
    /// <list type="number">
    /// <item>a <see cref="FileSendRequest"/> on the work queue is answered with a
    /// <see cref="FileSendResponse"/> carrying a new id;</item>
    /// <item>the file's <see cref="FilePacketRoutedMessage"/>s arrive on this instance's queue
    /// (they are routed with that response) and are taken in order; each one sent synchronously
    /// (it carries a CorrelationId) is answered with a <see cref="FilePacketResponse"/>;</item>
    /// <item>at the packet marked last the whole file is written to <see cref="Folder"/> under the
    /// request's <see cref="NameProperty"/> property (a file of that name is replaced), and, when the
    /// request asked for it, a <see cref="FileCompleteRoutedMessage"/> is routed to the request's
    /// sender, with an error when a packet was missing or repeated or the file could not be
    /// written (then nothing is written).</item>
    /// </list>
    /// Files are kept in memory until their last packet; nothing else is stored.
    /// </summary>
    public class FileIngestionStandIn : IDisposable
    {
        /// <summary>
        /// The service name on the bus; it names the work queue that gets the requests.
        /// </summary>
        public const string ServiceName = "FileIngestion";

        /// <summary>
        /// The request property that holds the file's name.
        /// </summary>
        public const string NameProperty = "Name";

        /// <summary>
        /// A packet number was skipped. Arguments: the missing packet, the file id, the packet that came.
        /// </summary>
        internal static readonly ErrorCode PacketMissing = ErrorCode.Register(
            ServiceName, nameof(PacketMissing), "Packet {0} of file {1} is missing: packet {2} came in its place.");

        /// <summary>
        /// A packet number came again. Arguments: the packet, the file id.
        /// </summary>
        internal static readonly ErrorCode PacketRepeated = ErrorCode.Register(
            ServiceName, nameof(PacketRepeated), "Packet {0} of file {1} came again or out of order.");

        /// <summary>
        /// A packet names a file that is not being received. Argument: the file id.
        /// </summary>
        internal static readonly ErrorCode UnknownFile = ErrorCode.Register(
            ServiceName, nameof(UnknownFile), "No file with id {0} is being received.");

        /// <summary>
        /// The file could not be written. Arguments: the file's path, the reason.
        /// </summary>
        internal static readonly ErrorCode FileNotWritten = ErrorCode.Register(
            ServiceName, nameof(FileNotWritten), "The file {0} could not be written: {1}");

        private readonly ConcurrentDictionary<string, FileUpload> _uploads = new ConcurrentDictionary<string, FileUpload>();
        private readonly MessageService _messageService;
        private readonly ITraceLogger _traceLogger;
        private readonly TracePoint _tracePoint;
        private bool _disposed;

        /// <summary>
        /// Creates the folder when it is missing, connects to the bus and starts taking files.
        /// </summary>
        /// <param name="folder">The folder the files are written to.</param>
        /// <exception cref="ArgumentException">No folder is given.</exception>
        /// <exception cref="SkylineException">The bus cannot be reached.</exception>
        public FileIngestionStandIn(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                throw new ArgumentException("A folder for the files is needed.", nameof(folder));
            }

            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            _messageService = new MessageService(ServiceName);
            try
            {
                _traceLogger = _messageService.TraceLogger;
                _tracePoint = _traceLogger.MakeTracePoint("FileIngestionStandIn");
                _messageService.RegisterCallback(typeof(FilePacketRoutedMessage), OnFilePacket);
                _messageService.CreateWorkSubscriber().RegisterCallback(typeof(FileSendRequest), OnFileSendRequest);
            }
            catch
            {
                _messageService.Dispose();
                throw;
            }

            _traceLogger.Log(_tracePoint, $"Writing received files to {Folder}.");
        }

        /// <summary>
        /// The full path of the folder the files are written to.
        /// </summary>
        public string Folder { get; }

        /// <summary>
        /// Disconnects from the bus; files not yet complete are dropped.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the message service.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            if (disposing)
            {
                _messageService.Dispose();
                _uploads.Clear();
            }
        }

        private void OnFileSendRequest(GenericMessage message)
        {
            var request = message.ToFileSendRequest();
            var id = Guid.NewGuid().ToString();
            var upload = new FileUpload(id, request, GetFileName(request, id));
            _uploads[id] = upload;
            var properties = string.Join(", ", request.Properties.Select(p => $"{p.Key}={p.Value}"));
            _traceLogger.Log(_tracePoint, $"File {id} announced by {request.Header.Origin} ({properties}).");
            _messageService.PublishResponse(new FileSendResponse(request, id));
        }

        private void OnFilePacket(GenericMessage message)
        {
            var packet = message.ToFilePacketRoutedMessage();
            if (packet.Id == null || !_uploads.TryGetValue(packet.Id, out var upload))
            {
                var unknown = new Error(UnknownFile, packet.Id);
                _traceLogger.Error(unknown.Message);
                Answer(packet, unknown);
                return;
            }

            var error = upload.Add(packet);
            Answer(packet, error);
            if (packet.IsLast)
            {
                _uploads.TryRemove(upload.Id, out _);
                Complete(upload);
            }
        }

        /// <summary>
        /// Answers a packet its sender waits for, i.e. one sent synchronously with a CorrelationId.
        /// </summary>
        private void Answer(FilePacketRoutedMessage packet, Error error)
        {
            if (string.IsNullOrEmpty(packet.Header.CorrelationId) || string.IsNullOrEmpty(packet.Header.Origin))
            {
                return;
            }

            _messageService.PublishResponse(error == null ? new FilePacketResponse(packet) : new FilePacketResponse(packet, error));
        }

        /// <summary>
        /// Writes the file unless it is spoilt and tells its sender.
        /// </summary>
        private void Complete(FileUpload upload)
        {
            var error = upload.Error;
            var path = Path.Combine(Folder, upload.FileName);
            if (error == null)
            {
                try
                {
                    File.WriteAllBytes(path, upload.ToArray());
                    _traceLogger.Log(_tracePoint, $"File {upload.Id} written to {path} ({upload.Length} bytes).");
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException)
                {
                    error = new Error(FileNotWritten, path, e.Message);
                }
            }

            if (error != null)
            {
                _traceLogger.Error($"File {upload.Id} ({upload.FileName}) not stored: {error.Message}");
            }

            if (!upload.Request.NotifyWhenComplete)
            {
                return;
            }

            var complete = error == null
                ? new FileCompleteRoutedMessage(upload.Request, upload.Id)
                : new FileCompleteRoutedMessage(upload.Request, upload.Id, error);
            _messageService.PublishRoutedMessage(complete, false);
        }

        /// <summary>
        /// The request's Name property as a plain file name in the folder: folders are cut off and
        /// characters a file name cannot hold become '_'; the id when there is no usable name.
        /// </summary>
        private static string GetFileName(FileSendRequest request, string id)
        {
            request.Properties.TryGetValue(NameProperty, out var name);
            name = (name ?? string.Empty).Trim();
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            var invalid = Path.GetInvalidFileNameChars();
            name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return string.IsNullOrWhiteSpace(name) || name == "." || name == ".." ? id : name;
        }
    }
}
