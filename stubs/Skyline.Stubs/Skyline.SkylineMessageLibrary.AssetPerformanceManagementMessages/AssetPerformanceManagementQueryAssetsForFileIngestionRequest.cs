// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages
{
    /// <summary>
    /// Asks the service to write a report (CSV) of assets and send it to the file ingestion
    /// service: the assets with the given ids, or else those that meet the filter, one page of
    /// them, chosen as by <see cref="AssetPerformanceManagementQueryAssetsRequest"/>. It is
    /// answered with an <see cref="AssetPerformanceManagementQueryAssetsForFileIngestionResponse"/>
    /// carrying the file's id.
    /// </summary>
    public class AssetPerformanceManagementQueryAssetsForFileIngestionRequest : AssetPerformanceManagementQueryAssetsRequest
    {
    }
}
