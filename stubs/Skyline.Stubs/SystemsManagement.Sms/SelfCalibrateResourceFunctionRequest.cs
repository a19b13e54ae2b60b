// Stand-in for the systems management client's self-calibration function (NationalInstruments.SystemsManagement.Sms).
namespace NationalInstruments.SystemsManagement.Sms
{
    /// <summary>
    /// The resource function that self-calibrates a resource of a minion. A job that runs it
    /// carries <see cref="FunctionName"/> as its <see cref="Job.ResourceFunction"/>.
    /// </summary>
    public static class SelfCalibrateResourceFunctionRequest
    {
        /// <summary>
        /// The name of the self-calibration resource function.
        /// </summary>
        public const string FunctionName = "SelfCalibrate";
    }
}
