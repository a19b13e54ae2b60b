// Stand-in for the systems management client's minion connection information (NationalInstruments.SystemsManagement.Core).
namespace NationalInstruments.SystemsManagement.Core
{
    /// <summary>
    /// How a minion is connected to the systems management service.
    /// </summary>
    public class ConnectionInformation
    {
        /// <summary>
        /// The minion's connection state.
        /// </summary>
        public ConnectionState State { get; set; }
    }
}
