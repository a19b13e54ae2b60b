// Stand-in for the web services utilities (NationalInstruments.Skyline.SkylineUtilities.WebServices).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.SkylineUtilities.WebServices
{
    /// <summary>
    /// The errors every HTTP service may answer with, registered once under the "WebServices"
    /// category.
    /// </summary>
    public static class WebServicesErrorCodes
    {
        /// <summary>
        /// The request's body is missing or is not JSON of the shape the operation expects.
        /// </summary>
        public static readonly ErrorCode MalformedJsonRequestBody = ErrorCode.Register(
            "WebServices",
            nameof(MalformedJsonRequestBody),
            "The request body is missing or is not valid JSON for this operation.",
            -251000);

        /// <summary>
        /// A route's handler failed unexpectedly; the argument is the failure's message.
        /// </summary>
        public static readonly ErrorCode InternalServerError = ErrorCode.Register(
            "WebServices",
            nameof(InternalServerError),
            "The request could not be handled: {0}",
            -251001);
    }
}
