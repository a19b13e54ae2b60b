// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Asks the systems management service to run a salt runner function with arguments, such as
    /// nisysmgmt.set_system_keywords_and_properties. Answered with a
    /// <see cref="SystemsManagementSaltRunnerResponse"/>.
    /// </summary>
    public class SystemsManagementSaltRunnerRequest : RequestMessage
    {
        /// <summary>
        /// Creates an empty request, to be filled in.
        /// </summary>
        public SystemsManagementSaltRunnerRequest()
        {
        }

        /// <summary>
        /// Asks for a runner function to be run.
        /// </summary>
        /// <param name="function">The runner function's name.</param>
        /// <param name="arguments">Its positional arguments.</param>
        public SystemsManagementSaltRunnerRequest(string function, IEnumerable<object> arguments)
        {
            Function = function;
            Arguments = (arguments ?? Enumerable.Empty<object>()).ToList();
        }

        /// <summary>
        /// The runner function's name.
        /// </summary>
        public string Function { get; set; }

        /// <summary>
        /// The function's positional arguments as JSON values; for
        /// nisysmgmt.set_system_keywords_and_properties: the minion id, the resource URI, the
        /// keywords (an array of strings) and the properties (an object of strings).
        /// </summary>
        public List<object> Arguments { get; set; } = new List<object>();
    }
}
