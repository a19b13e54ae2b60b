namespace NationalInstruments.Skyline.AssetPerformanceManagement.Amqp
{
    /// <summary>
    /// Defines how an instance of the AmqpPublisher interface should publish messages on the backend AMQP.
    /// </summary>
    internal interface IAmqpPublisher
    {
        /// <summary>
        /// Broadcasts that the calibration policy was updated.
        /// </summary>
        /// <param name="daysForApproachingCalibrationDueDate">The days set for approaching calibration due date in the policy.</param>
        void BroadcastCalibrationPolicyUpdated(int daysForApproachingCalibrationDueDate);
    }
}
