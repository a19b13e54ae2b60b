// Stand-in for the salt runner client of the Skyline utilities (NationalInstruments.Skyline.SkylineUtilities.SystemsManagement).
namespace NationalInstruments.Skyline.SkylineUtilities.SystemsManagement
{
    /// <summary>
    /// A salt runner function to run through the systems management service, and its arguments.
    /// </summary>
    public class SaltRunnerRequest
    {
        /// <summary>
        /// The runner function's name, such as nisysmgmt.set_system_keywords_and_properties.
        /// </summary>
        public string Function { get; set; }

        /// <summary>
        /// The function's positional arguments; each travels as its JSON value.
        /// </summary>
        public object[] Arguments { get; set; }
    }
}
