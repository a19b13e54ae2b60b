using NationalInstruments.Skyline.MessageBus.Interfaces;
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.FileIngestion
{
    /// <summary>
    /// Shared part that hands every caller the same facade, created lazily.
    /// </summary>
    [Export(typeof(IFileIngestionFacadeFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class FileIngestionFacadeFactory : IFileIngestionFacadeFactory, IDisposable
    {
        private readonly object _facadeLock = new object();
        private IFileIngestionFacade _fileIngestionFacade;
        private bool _disposed;

        public IFileIngestionFacade GetOrCreateFileIngestionFacade(ITraceLogger traceLogger)
        {
            // The lock stops two first callers from each creating a facade and sender.
            lock (_facadeLock)
            {
                if (_fileIngestionFacade == null)
                {
                    // The trace logger from the first call is kept; later callers' loggers are
                    // ignored.
                    _fileIngestionFacade = new FileIngestionFacade(traceLogger);
                }

                return _fileIngestionFacade;
            }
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
                // Disposes the facade only if one was created; it is not cleared, so a later Get
                // returns the disposed facade.
                _fileIngestionFacade?.Dispose();
            }

            _disposed = true;
        }
    }
}
