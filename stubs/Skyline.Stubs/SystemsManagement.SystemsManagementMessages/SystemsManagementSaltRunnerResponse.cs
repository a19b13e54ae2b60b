// Stand-in for the systems management message types (NationalInstruments.SystemsManagement.SystemsManagementMessages).
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineUtilities.SystemsManagement;
using Newtonsoft.Json;

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    /// <summary>
    /// The answer to a <see cref="SystemsManagementSaltRunnerRequest"/>: whether the function ran
    /// and what it returned.
    /// </summary>
    public class SystemsManagementSaltRunnerResponse : ResponseMessage
    {
        /// <summary>
        /// Answers a request with the function's outcome.
        /// </summary>
        /// <param name="request">The request answered.</param>
        /// <param name="statusCode">0 when the function ran; another code when it could not be run.</param>
        /// <param name="result">What the function returned; null when it returned nothing.</param>
        public SystemsManagementSaltRunnerResponse(SystemsManagementSaltRunnerRequest request, int statusCode, SaltRunnerResult result)
            : base(request)
        {
            StatusCode = statusCode;
            Result = result;
        }

        [JsonConstructor]
        private SystemsManagementSaltRunnerResponse()
        {
        }

        /// <summary>
        /// 0 when the function ran; another code when it could not be run (unknown function, wrong
        /// arguments).
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// What the function returned; null when it returned nothing.
        /// </summary>
        public SaltRunnerResult Result { get; set; }
    }
}
