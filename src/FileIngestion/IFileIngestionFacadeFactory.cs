using System;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion
{
    /// <summary>
    /// Defines how an instance of the FileIngestionFacadeFactory interface should create an instance of the FileIngestionFacade interface.
    /// </summary>
    internal interface IFileIngestionFacadeFactory : IDisposable
    {
        /// <summary>
        /// Gets or creates an instance of the FileIngestionFacade interface.
        /// </summary>
        /// <param name="traceLogger">The trace logger.</param>
        /// <returns>The instance of the FileIngestionFacade interface.</returns>
        IFileIngestionFacade GetOrCreateFileIngestionFacade(ITraceLogger traceLogger);
    }
}
