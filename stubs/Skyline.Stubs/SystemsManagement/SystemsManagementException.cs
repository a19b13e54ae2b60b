// Stand-in for the systems management client's exception (NationalInstruments.SystemsManagement).
using System;

namespace NationalInstruments.SystemsManagement
{
    /// <summary>
    /// Thrown when a call to the systems management service fails.
    /// </summary>
    public class SystemsManagementException : Exception
    {
        /// <summary>
        /// Creates the exception.
        /// </summary>
        /// <param name="errorCode">Why the call failed.</param>
        /// <param name="message">What failed.</param>
        public SystemsManagementException(SystemsManagementErrorCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Why the call failed.
        /// </summary>
        public SystemsManagementErrorCode ErrorCode { get; }
    }
}
