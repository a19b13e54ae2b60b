/*
 * Describes one report's layout for rows of type T: its name, per-column definitions, and column
 * header names.
 */
using System.Collections.Generic;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    internal interface IReportPolicy<T>
    {
        string ReportName { get; }

        IEnumerable<ReportColumn<T>> ReportProperties { get; }

        IEnumerable<string> ReportColumns { get; }
    }
}
