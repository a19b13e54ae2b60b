using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring.Core;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement.Monitoring
{
    /// <summary>
    /// Central component that listens for updates from all connected Systems Management Minions.
    /// Several event handlers can be defined that can be subscribed to provide asset monitoring feature.
    /// </summary>
    internal interface IAssetMonitoringManager : IDisposable
    {
        /// <summary>
        /// Event that triggers when new <see cref="MinionCalibrationUpdatedEventArgs"/> is detected for a calibratable asset.
        /// Data contained in the <paramref name="AssetMetadataDocument"/> property is XML obtained from the calibration plugin.
        /// </summary>
        event EventHandler<MinionCalibrationUpdatedEventArgs> MinionCalibrationUpdated;

        /// <summary>
        /// Event that triggers when new <see cref="MinionAssetsUpdatedEventArgs"/> are discovered.
        /// Usually triggers this when new device is discovered or existing recognized device is disconnected.
        /// </summary>
        event EventHandler<MinionAssetsUpdatedEventArgs> MinionAssetsUpdated;

        /// <summary>
        /// Event that triggers when metadata for assets, such as keywords or properties, gets updated.
        /// </summary>
        event EventHandler<AssetMetadataUpdatedEventArgs> AssetMetadataUpdated;
    }
}
