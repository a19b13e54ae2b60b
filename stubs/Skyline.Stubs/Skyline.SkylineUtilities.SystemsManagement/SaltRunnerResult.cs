// Stand-in for the salt runner client of the Skyline utilities (NationalInstruments.Skyline.SkylineUtilities.SystemsManagement).
namespace NationalInstruments.Skyline.SkylineUtilities.SystemsManagement
{
    /// <summary>
    /// What a salt runner function returned.
    /// </summary>
    public class SaltRunnerResult
    {
        /// <summary>
        /// The function's return value as JSON text.
        /// </summary>
        public string SerializedOutputData { get; set; }
    }
}
