// Stand-in for the salt runner client of the Skyline utilities (NationalInstruments.Skyline.SkylineUtilities.SystemsManagement).
namespace NationalInstruments.Skyline.SkylineUtilities.SystemsManagement
{
    /// <summary>
    /// The outcome of running a salt runner function.
    /// </summary>
    public class SaltRunnerResponse
    {
        /// <summary>
        /// 0 when the function ran. Otherwise the code the systems management service gave for a
        /// function it could not run, <see cref="SaltRunner.NoAnswerStatusCode"/> when the service
        /// did not answer in time, or <see cref="SaltRunner.ErrorAnswerStatusCode"/> when it
        /// answered with an error.
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// What the function returned; null when it returned nothing or did not run.
        /// </summary>
        public SaltRunnerResult Result { get; set; }
    }
}
