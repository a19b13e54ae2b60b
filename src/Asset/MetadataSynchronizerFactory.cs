using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using System.ComponentModel.Composition;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Asset
{
    /// <summary>
    /// Factory to produce Metadata synchronizer instances. Actual synchronizer creation is encapsulated in the factory as singletons.
    /// </summary>
    [Export(typeof(IMetadataSynchronizerFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class MetadataSynchronizerFactory : IMetadataSynchronizerFactory
    {        
        private readonly ISaltRunnerFactory _saltRunnerFactory;
        /// <summary>
        /// The exported part is shared, so one factory exists per container, and this field holds
        /// the one synchroniser it gives out.
        /// </summary>
        private IMetadataSynchronizer _metadataSynchronizer;
        private readonly object _metadataSynchronizerLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataSynchronizerFactory"/> class.
        /// </summary>
        /// <param name="saltRunnerFactory">Salt runner factory reference.</param>
        [ImportingConstructor]
        public MetadataSynchronizerFactory(ISaltRunnerFactory saltRunnerFactory)
        {
            _saltRunnerFactory = saltRunnerFactory;
        }

        /// <inheritdoc />
        /// <summary>
        /// Returns the current instance if already created. Otherwise a IMetadataSynchronizer instance is returned after creating it.
        /// </summary>
        /// <returns>IMetadataSynchronizer instance.</returns>
        public IMetadataSynchronizer GetOrCreateMetadataSynchronizer(IMessageCommunicationWrapper messageCommunicationWrapper, ITraceLogger traceLogger)
        {
            // This is double-checked locking. The outer check skips the lock once the instance
            // exists, and the inner check stops two threads that both saw null from each creating
            // a synchroniser.
            if (_metadataSynchronizer == null)
            {
                lock (_metadataSynchronizerLock)
                {
                    if (_metadataSynchronizer == null)
                    {
                        // Only the first call's wrapper and logger are used. Later calls get the
                        // existing instance, and their arguments are ignored.
                        var saltRunner = _saltRunnerFactory.GetOrCreateSaltRunner(messageCommunicationWrapper, traceLogger);
                        _metadataSynchronizer = new MetadataSynchronizer(saltRunner);
                    }
                }
            }
            return _metadataSynchronizer;
        }
    }
}
