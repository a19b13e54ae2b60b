// Stand-in for the message bus library's shared error codes (NationalInstruments.Skyline.MessageBus.Errors).
namespace NationalInstruments.Skyline.MessageBus.Errors
{
    /// <summary>
    /// Error codes shared by all services, registered under the "Skyline" category.
    /// </summary>
    public static class SkylineErrorCodes
    {
        /// <summary>
        /// The outer error of a list of inner errors, e.g. one per invalid item of a request.
        /// </summary>
        public static readonly ErrorCode OneOrMoreErrorsOccurred = ErrorCode.Register(
            "Skyline",
            nameof(OneOrMoreErrorsOccurred),
            "One or more errors occurred. See the contained list for details of each error.",
            -251000);
    }
}
