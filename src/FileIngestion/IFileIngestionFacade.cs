using System;
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion
{
    /// <summary>
    /// Defines how an instance of the FileIngestionFacade interface should injecet a file in the FileIngestion service for parsing.
    /// </summary>
    internal interface IFileIngestionFacade : IDisposable
    {
        /// <summary>
        /// Injects a file in the FileIngestion service.
        /// </summary>
        /// <param name="fileData">The file content.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="id">The Id of the file, if created.</param>
        /// <returns>Returns Error if any.</returns>
        Error SendToFileIngestion(byte[] fileData, string fileName, out string id);
    }
}
