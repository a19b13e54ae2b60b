// Stand-in for the salt runner client of the Skyline utilities (NationalInstruments.Skyline.SkylineUtilities.SystemsManagement).
namespace NationalInstruments.Skyline.SkylineUtilities.SystemsManagement
{
    /// <summary>
    /// Runs salt runner functions through the systems management service.
    /// </summary>
    public interface ISaltRunner
    {
        /// <summary>
        /// Runs a runner function and waits for its outcome.
        /// </summary>
        /// <param name="request">The function and its arguments.</param>
        /// <returns>The outcome; a failed call gives a nonzero status code rather than an exception.</returns>
        SaltRunnerResponse Run(SaltRunnerRequest request);
    }
}
