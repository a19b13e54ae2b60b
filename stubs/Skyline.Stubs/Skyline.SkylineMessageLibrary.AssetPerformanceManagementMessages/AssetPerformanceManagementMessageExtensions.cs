// Stand-in for this service's public message types (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages).
// The converters sit in the bus's namespace, beside GenericMessage: the service's AMQP handler
// names the message types in full and imports only NationalInstruments.Skyline.MessageBus, so it
// finds them there.
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessages;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// Turns a received message into its typed message of the asset performance management
    /// service.
    /// </summary>
    public static class AssetPerformanceManagementMessageExtensions
    {
        /// <summary>
        /// Reads the message as an <see cref="AssetPerformanceManagementQueryAssetsRequest"/>.
        /// </summary>
        public static AssetPerformanceManagementQueryAssetsRequest ToAssetPerformanceManagementQueryAssetsRequest(this GenericMessage message) =>
            message.ToMessage<AssetPerformanceManagementQueryAssetsRequest>();

        /// <summary>
        /// Reads the message as an <see cref="AssetPerformanceManagementQueryAssetsResponse"/>.
        /// </summary>
        public static AssetPerformanceManagementQueryAssetsResponse ToAssetPerformanceManagementQueryAssetsResponse(this GenericMessage message) =>
            message.ToMessage<AssetPerformanceManagementQueryAssetsResponse>();

        /// <summary>
        /// Reads the message as an <see cref="AssetPerformanceManagementQueryAssetsForFileIngestionRequest"/>.
        /// </summary>
        public static AssetPerformanceManagementQueryAssetsForFileIngestionRequest ToAssetPerformanceManagementQueryAssetsForFileIngestionRequest(this GenericMessage message) =>
            message.ToMessage<AssetPerformanceManagementQueryAssetsForFileIngestionRequest>();

        /// <summary>
        /// Reads the message as an <see cref="AssetPerformanceManagementQueryAssetsForFileIngestionResponse"/>.
        /// </summary>
        public static AssetPerformanceManagementQueryAssetsForFileIngestionResponse ToAssetPerformanceManagementQueryAssetsForFileIngestionResponse(this GenericMessage message) =>
            message.ToMessage<AssetPerformanceManagementQueryAssetsForFileIngestionResponse>();

        /// <summary>
        /// Reads the message as an <see cref="AssetPerformanceManagementMinionCalibrationUpdatedBroadcast"/>.
        /// </summary>
        public static AssetPerformanceManagementMinionCalibrationUpdatedBroadcast ToAssetPerformanceManagementMinionCalibrationUpdatedBroadcast(this GenericMessage message) =>
            message.ToMessage<AssetPerformanceManagementMinionCalibrationUpdatedBroadcast>();

        /// <summary>
        /// Reads the message as an <see cref="AssetPerformanceManagementMinionAssetsUpdatedBroadcast"/>.
        /// </summary>
        public static AssetPerformanceManagementMinionAssetsUpdatedBroadcast ToAssetPerformanceManagementMinionAssetsUpdatedBroadcast(this GenericMessage message) =>
            message.ToMessage<AssetPerformanceManagementMinionAssetsUpdatedBroadcast>();
    }
}
