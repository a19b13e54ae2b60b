// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// Names a resource: the minion it is on and its URI there.
    /// </summary>
    public class ResourceIdentification
    {
        /// <summary>
        /// The identifier of the minion the resource is on.
        /// </summary>
        public string MinionId { get; set; }

        /// <summary>
        /// The URI of the resource on its minion ("system" for the system itself).
        /// </summary>
        public string ResourceUri { get; set; }
    }
}
