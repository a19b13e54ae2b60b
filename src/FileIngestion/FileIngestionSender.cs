/*
 * Uploads a byte array to file ingestion over the message bus in three stages: a synchronous
 * metadata request whose response supplies the file id, a series of fixed-size packet messages,
 * and a wait for a FileCompleteRoutedMessage that a callback registered per send signals. Failures
 * are returned as an Error rather than thrown, and a null reply is reported as FileUploadTimedOut.
 * A lock keeps one send in progress per instance, so only one callback for the completion message
 * type is registered at a time.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Errors;
using NationalInstruments.Skyline.FileIngestion.FileIngestionMessages;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion
{
    /// <summary>
    /// Contains logic to communicate with file ingestion service.
    /// </summary>
    internal class FileIngestionSender : IDisposable
    {
        /// <summary>
        /// Every packet whose number is a multiple of this (0, 10, 20 and so on) is published
        /// synchronously and its reply checked; the rest are published without waiting.
        /// </summary>
        private const int PacketCheckingInterval = 10;
        private const string TracePointName = "ApmSendToFileIngestion";
        private readonly MessageService _messageService;
        private readonly int _packetSize;
        private readonly int _timeout;
        private readonly ITraceLogger _traceLogger;
        private readonly TracePoint _tracePoint;
        private bool _disposed;
        /// <summary>
        /// Guards the whole of SendFile, including registering and unregistering the completion
        /// callback.
        /// </summary>
        private readonly object _fileSendLock = new object();

        /// <summary>
        /// Constructor for FileIngestionSender
        /// </summary>
        /// <param name="serviceName">The name of the service to init the message service with</param>
        /// <param name="packetSize">The packet size</param>
        /// <param name="timeout">The timeout</param>
        /// <param name="traceLogger">The trace logger</param>
        public FileIngestionSender(string serviceName, int packetSize, int timeout, ITraceLogger traceLogger)
        {
            _messageService = new MessageService(serviceName);
            _packetSize = packetSize;
            _timeout = timeout;
            _traceLogger = traceLogger;
            _tracePoint = _traceLogger.MakeTracePoint(TracePointName);
        }

        /// <summary>
        /// Sends a file to File Ingestion
        /// </summary>
        /// <param name="fileData">The file data to send</param>
        /// <param name="fileName">The name of the file</param>
        /// <param name="properties">Key-value properties passed to File Ingestion as metadata</param>
        /// <param name="id">The unique file path</param>
        public Error SendFile(byte[] fileData, string fileName, Dictionary<string, string> properties, out string id)
        {
            LogMessage($"Sending file {fileName} to file ingestion.");
            lock (_fileSendLock)
            {
                LogMessage($"Send to file ingestion lock acquired for file {fileName}.");
                // The callback runs outside this method's flow; the event lets the method block
                // until it fires, and the captured flag carries its error state back.
                var fileCompleteWait = new AutoResetEvent(false);
                var fileCompleteError = false;
                // Registered before any metadata or packet goes out, so a completion message that
                // arrives quickly still finds a handler.
                _messageService.RegisterCallback(typeof(FileCompleteRoutedMessage), m =>
                {
                    LogMessage($"FileCompletedRoutedMessage received for file {fileName}.");
                    fileCompleteError = m.HasError;
                    fileCompleteWait.Set();
                });

                var sendMetadataError = SendMetadata(properties, out var response);
                if (sendMetadataError != null)
                {
                    id = string.Empty;
                    LogSendMetadataError(fileName, properties, sendMetadataError);
                    return sendMetadataError;
                }
                LogMessage($"File metadata successfully sent for file {fileName}.");
                // Set before the packets are sent, so the caller gets this id even when a later
                // step fails.
                id = response.Id;

                var sendPacketsError = SendPacketsToFileIngestion(fileData, response);
                if (sendPacketsError != null)
                {
                    LogError($"Error sending to file ingestion packets for {fileName}. {sendPacketsError.Name}");
                    return sendPacketsError;
                }
                LogMessage($"File packets successfully sent for file {fileName}.");

                // Blocks up to the timeout (30000 ms when built by the facade); WaitOne returns
                // false if no completion message arrived in that time.
                var fileCompleteWaitReceived = fileCompleteWait.WaitOne(_timeout);
                _messageService.UnregisterCallback(typeof(FileCompleteRoutedMessage));

                // A missed wait and a completion message with HasError both come back as
                // FileUploadTimedOut.
                if (!fileCompleteWaitReceived || fileCompleteError)
                {
                    LogError($"Error at completing the file ingestion send for file {fileName}. {AssetPerformanceManagementServiceErrorCodes.FileUploadTimedOut}");
                    return new Error(AssetPerformanceManagementServiceErrorCodes.FileUploadTimedOut);
                }
                LogMessage($"File {fileName} successfully sent to file ingestion. Releasing send to file ingestion lock.");
                return null;
            }
        }

        private void LogMessage(string message)
        {
            _traceLogger.Log(_tracePoint, message);
        }

        private Error SendMetadata(Dictionary<string, string> properties, out FileSendResponse sendMetadataResponse)
        {
            var request = new FileSendRequest(properties, true);
            var response = _messageService.PublishSynchronousMessage(request, _timeout);
            // When PublishSynchronousMessage returns null, the null-conditional keeps
            // sendMetadataResponse null, and CheckResponseForErrors reports that as a timeout.
            sendMetadataResponse = response?.ToFileSendResponse();

            return CheckResponseForErrors(sendMetadataResponse);
        }

        private Error CheckResponseForErrors(FileSendResponse response)
        {
            if (response == null)
            {
                // No reply counts as a timeout; otherwise the response's own Error is returned
                // only when HasError is set, and null means success.
                return new Error(AssetPerformanceManagementServiceErrorCodes.FileUploadTimedOut);
            }
            return response.HasError ? response.Error : null;
        }

        private void LogSendMetadataError(string fileName, Dictionary<string, string> properties, Error sendMetadataError)
        {
            // Renders the metadata as key=value pairs joined by commas, e.g. Name=a.csv followed
            // by the source entry, for the log line.
            var propertiesKeyValue = properties.Select(x => $"{x.Key}={x.Value}").ToArray();
            _traceLogger.Error($"Error sending to file ingestion file metadata for {fileName} with properties {string.Join(",", propertiesKeyValue)}. {sendMetadataError.Name}");
        }

        private Error SendPacketsToFileIngestion(byte[] fileData, FileSendResponse metadataResponse)
        {
            using (MemoryStream stream = new MemoryStream(fileData))
            {
                var packet = new byte[_packetSize];
                // Integer division counts only full packets; the remainder goes in a final packet.
                // For 300000 bytes and 131072-byte packets this gives 2 full packets (262144
                // bytes) numbered 0 and 1, then a last packet numbered 2 of 37856 bytes.
                var numberOfPackets = (int)(stream.Length / _packetSize);

                for (int packetNumber = 0; packetNumber < numberOfPackets; packetNumber++)
                {
                    var sendPacketError = PublishPacket(metadataResponse, stream, packet, packetNumber);
                    if (sendPacketError != null)
                    {
                        return sendPacketError;
                    }
                }

                // Always sent, even when the remainder is 0: a 262144-byte file gives packets 0
                // and 1 and then an empty packet 2 sent as the last one.
                return PublishLastPacket(metadataResponse, stream, packet, numberOfPackets);
            }
        }

        private Error PublishPacket(FileSendResponse metadataResponse, MemoryStream stream, byte[] packet, int packetNumber)
        {
            var readError = ReadFromStream(stream, packet, _packetSize);
            if (readError != null)
            {
                return readError;
            }

            var message = new FilePacketRoutedMessage(metadataResponse, metadataResponse.Id, packetNumber, false, packet);

            // For the 300000-byte example only packet 0 among the full packets waits for a reply;
            // packet 1 is published without waiting.
            if (ShouldCheckStatusAtCurrentStep(packetNumber))
            {
                return PublishPacketAndCheckForErrors(metadataResponse, message, packet);
            }

            _messageService.PublishRoutedMessage(message, true);
            return null;
        }

        private Error ReadFromStream(MemoryStream stream, byte[] packet, int numberOfBytesToRead)
        {
            try
            {
                stream.Read(packet, 0, numberOfBytesToRead);
            }
            catch (IOException)
            {
                // Only an IOException becomes CouldNotReadReportMemoryStream; other exceptions
                // propagate to the caller of SendFile.
                return new Error(AssetPerformanceManagementServiceErrorCodes.CouldNotReadReportMemoryStream);
            }
            return null;
        }

        private bool ShouldCheckStatusAtCurrentStep(int packetNumber)
        {
            return (packetNumber % PacketCheckingInterval) == 0;
        }

        private Error PublishPacketAndCheckForErrors(FileSendResponse metadataResponse, FilePacketRoutedMessage message, byte[] packet)
        {
            // The packet's answer carries its error the way the metadata response does.
            var response = _messageService.PublishSynchronousMessage(message, _timeout);
            return CheckResponseForErrors(response?.ToFileSendResponse());
        }

        private Error PublishLastPacket(FileSendResponse metadataResponse, MemoryStream stream, byte[] packet, int numPackets)
        {
            // Remainder after the full packets, e.g. 300000 % 131072 = 37856. Replacing packet
            // with an array of exactly that size keeps the final message from carrying bytes left
            // from the previous full packet.
            var lastPacketSize = (int)(stream.Length % _packetSize);
            packet = new byte[lastPacketSize];
            var readError = ReadFromStream(stream, packet, lastPacketSize);
            if (readError != null)
            {
                return readError;
            }

            // Built like a full packet's message except that true is passed where full packets
            // pass false, and its number follows the last full packet's.
            var lastPacketMessage = new FilePacketRoutedMessage(metadataResponse, metadataResponse.Id, numPackets, true, packet);

            // The last packet is always published synchronously, so its reply decides whether
            // SendFile goes on to wait for completion.
            return PublishPacketAndCheckForErrors(metadataResponse, lastPacketMessage, packet);
        }

        private void LogError(string errorMessage)
        {
            _traceLogger.Error(errorMessage);
        }

        /// <summary>
        /// Closes all of the service's resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The managed implementation of Dispose
        /// </summary>
        /// <param name="disposing">True if disposing is allowed (will always be true unless there is an error finalizing this object)</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the message service is disposed only once.
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _messageService.Dispose();
            }
            _disposed = true;
        }
    }
}
