/*
 * Names the asset fields that the asset data store's update methods accept as keys, each paired
 * with a new value object.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset
{
    internal enum UpdatableAssetProperty
    {
        Location,
        ExternalCalibration,
        SelfCalibration,
        TemperatureSensors,
        AssetName,
        NonNIAssetSupportsCalibration,
        FirmwareVersion,
        HardwareVersion,
        VisaResourceName,
        SupportsAnyCalibration,
        SupportsSelfCalibration,
        SupportsExternalCalibration,
        Keywords,
        Properties,
    }
}
