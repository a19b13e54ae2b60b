// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Asks the systems management service for its minions, or for one of them. Answered with a
    /// <see cref="SystemsManagementGetMinionsResponse"/>.
    /// </summary>
    public class SystemsManagementGetMinionsRequest : RequestMessage
    {
        /// <summary>
        /// Asks for every minion.
        /// </summary>
        public SystemsManagementGetMinionsRequest()
        {
        }

        /// <summary>
        /// Asks for one minion.
        /// </summary>
        /// <param name="minionId">The minion's identifier.</param>
        public SystemsManagementGetMinionsRequest(string minionId)
        {
            MinionId = minionId;
        }

        /// <summary>
        /// The identifier of the one minion asked for; null asks for every minion.
        /// </summary>
        public string MinionId { get; set; }
    }
}
