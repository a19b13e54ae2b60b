// Stand-in for the systems management client's error codes (NationalInstruments.SystemsManagement).
namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// Why a call to the systems management service failed; carried by
    /// <see cref="SystemsManagementException"/>.
    /// </summary>
    public enum SystemsManagementErrorCode
    {
        /// <summary>
        /// The service did not answer in time.
        /// </summary>
        Timeout = 1,

        /// <summary>
        /// The service answered with an error.
        /// </summary>
        ServiceError = 2
    }
}
