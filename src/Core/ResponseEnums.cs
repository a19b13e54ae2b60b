/*
 * Lists where responses are delivered and whether they are JSON or CSV.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    public enum ResponseDestination
    {
        Inline,
        Download,
        FileService
    }

    internal enum ResponseFormat
    {
        Json,
        Csv,
    }
}
