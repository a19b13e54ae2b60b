using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// AmqpPublisher publishes messages on the backend AMQP.
    /// </summary>
    /// <seealso cref="NationalInstruments.Skyline.AssetPerformanceManagement.Amqp.IAmqpPublisher" />
    internal class AmqpPublisher : IAmqpPublisher
    {
        private readonly IAmqpServiceCommunicator _amqpServiceCommunicator;
        private readonly ITraceLogger _traceLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AmqpPublisher" /> class.
        /// </summary>
        /// <param name="amqpServiceCommunicator">The AMQP service communicator.</param>
        /// <param name="traceLogger">The trace logger.</param>
        public AmqpPublisher(IAmqpServiceCommunicator amqpServiceCommunicator, ITraceLogger traceLogger)
        {
            _amqpServiceCommunicator = amqpServiceCommunicator;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Broadcasts of calibration policy updated.
        /// </summary>
        /// <param name="daysForApproachingCalibrationDueDate">The days set for approaching calibration due date in the policy.</param>
        public void BroadcastCalibrationPolicyUpdated(int daysForApproachingCalibrationDueDate)
        {
            // Publishing is best effort. A SkylineException is logged and swallowed so that a
            // policy update does not fail because of the broadcast. Any other exception type still
            // propagates.
            try
            {
                // Only the approaching-due-date day count is carried in the broadcast policy
                // object.
                var messageCalibrationPolicy = new CalibrationPolicy
                {
                    DaysForApproachingCalibrationDueDate = daysForApproachingCalibrationDueDate
                };

                var message = new AssetPerformanceManagementCalibrationPolicyUpdatedBroadcast(messageCalibrationPolicy);
                _amqpServiceCommunicator.PublishBroadcast(message);
            }
            catch (SkylineException skylineException)
            {
                LoggerHelper.LogExceptionWithMessage(_traceLogger, skylineException, "Sending the BroadcastCalibrationPolicyUpdated message over AMQP failed");
            }
        }
    }
}
