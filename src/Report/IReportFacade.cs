/*
 * Declares the report entry points, each returning a ReportFile, for assets, calibrated assets,
 * and one asset's calibration or location history.
 */
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    internal interface IReportFacade
    {
        ReportFile GetAssetsReport(IEnumerable<string> assetIdentifiers);

        /// <summary>
        /// Chooses assets by filter and pagination query instead of by an explicit list of
        /// identifiers.
        /// </summary>
        ReportFile GetAssetsReport(QueryAssetsFilter filter, PaginationQuery query);

        ReportFile GetCalibratedAssetsReport(IEnumerable<string> assetIdentifiers);

        /// <summary>
        /// Takes a single asset identifier, so each history report covers one asset.
        /// </summary>
        ReportFile GetCalibrationHistoryReport(string assetIdentifier);

        ReportFile GetLocationHistoryReport(string assetIdentifier);
    }
}
