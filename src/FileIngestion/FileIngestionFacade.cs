/*
 * Sends a file to file ingestion with the file name and a source tag as metadata, passing all
 * transfer work to one FileIngestionSender created in the constructor with 131072-byte (128 KiB)
 * packets and a 30000 timeout. Disposing the facade disposes that sender, and repeated Dispose
 * calls do nothing.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion
{
    internal class FileIngestionFacade : IFileIngestionFacade, IDisposable
    {
        private const string FileUploaderServiceName = "AssetPerformanceManagement_FileUploader";
        private const string FileIngestionNameMetadataKey = "Name";
        private const string FileIngestionSourceMetadataKey = "apmSource";
        private const int PacketSize = 131072;
        /// <summary>
        /// The sender uses this one value both for each synchronous reply and for the final
        /// completion wait, where it is in milliseconds.
        /// </summary>
        private const int Timeout = 30000;
        private readonly FileIngestionSender _fileIngestionSender;
        private bool _disposed;

        public FileIngestionFacade(ITraceLogger traceLogger)
        {
            _fileIngestionSender = new FileIngestionSender(FileUploaderServiceName, PacketSize, Timeout, traceLogger);
        }

        public Error SendToFileIngestion(byte[] fileData, string fileName, out string id )
        {
            var properties = new Dictionary<string, string>
            {
                { FileIngestionNameMetadataKey, fileName },
                { FileIngestionSourceMetadataKey, AssetPerformanceManagementService.Name }
            };
            // Returns null on success; id is empty if the metadata step fails but already holds
            // the ingestion id if a later step fails.
            return _fileIngestionSender.SendFile(fileData, fileName, properties, out id);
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
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _fileIngestionSender.Dispose();
            }

            _disposed = true;
        }
    }
}
