/*
 * Names of the HTTP query-string parameters for the calibratable-only flag, response format and
 * destination, skip and take paging, and the ordering field and direction.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http
{
    internal class AssetPerformanceManagementHttpConstants
    {
        public const string CalibratableOnlyQueryParameter = "calibratableOnly";
        public const string ResponseFormatQueryParameter = "responseFormat";
        public const string ResponseDestinationQueryParameter = "destination";
        public const string SkipQueryParameter = "skip";
        public const string TakeQueryParameter = "take";
        public const string OrderByQueryParameter = "orderBy";
        public const string OrderByDescendingQueryParameter = "orderByDescending";
    }
}
