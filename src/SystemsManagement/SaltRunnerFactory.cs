/*
 * Supplies one shared salt runner per factory instance, created lazily on the first request. The
 * factory is exported to MEF as a shared part, so importers normally receive the same factory and
 * therefore the same runner. The first caller's message wrapper and trace logger build the runner,
 * and the arguments passed by later callers are ignored.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Skyline.AssetPerformanceManagement.Amqp;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineUtilities.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    /// <summary>
    /// Generates singleton instances of <see cref="ISaltRunner"/>
    /// </summary>
    [Export(typeof(ISaltRunnerFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SaltRunnerFactory : ISaltRunnerFactory
    {
        private readonly IAmqpServiceCommunicatorFactory _amqpServiceCommunicatorFactory;

        /// <summary>
        /// Null until the first GetOrCreateSaltRunner call; assigned only while holding
        /// _saltRunnerLock.
        /// </summary>
        private ISaltRunner _saltRunner;

        private readonly object _saltRunnerLock = new object();

        /// <summary>
        /// Construct a new <see cref="SaltRunnerFactory"/>
        /// </summary>
        /// <param name="amqpServiceCommunicatorFactory"><see cref="IAmqpServiceCommunicatorFactory"/></param>
        [ImportingConstructor]
        public SaltRunnerFactory(IAmqpServiceCommunicatorFactory amqpServiceCommunicatorFactory)
        {
            _amqpServiceCommunicatorFactory = amqpServiceCommunicatorFactory;
        }

        /// <summary>
        /// Returns an existing <see cref="ISaltRunner"/> or create a new <see cref="ISaltRunner"/>
        /// </summary>
        /// <param name="messageCommunicationWrapper"><see cref="IMessageCommunicationWrapper"/></param>
        /// <param name="traceLogger"><see cref="ITraceLogger"/></param>
        /// <returns>a <see cref="ISaltRunner"/></returns>
        public ISaltRunner GetOrCreateSaltRunner(IMessageCommunicationWrapper messageCommunicationWrapper, ITraceLogger traceLogger)
        {
            // Double-checked locking: the outer check avoids taking the lock once the runner
            // exists, and the inner check stops two threads that both saw null from each creating
            // a runner.
            if (_saltRunner == null)
            {
                lock (_saltRunnerLock)
                {
                    if (_saltRunner == null)
                    {
                        var amqpServiceCommunicator = _amqpServiceCommunicatorFactory.CreateAmqpCommunicator(messageCommunicationWrapper);

                        // The 30000 argument is fixed here, so every runner this factory creates
                        // gets the same value.
                        _saltRunner = new SaltRunner(amqpServiceCommunicator, traceLogger, 30000);
                    }
                }
            }

            return _saltRunner;
        }
    }
}
