/*
 * Declares a generator that writes typed rows into a named CSV ReportFile under a policy.
 */
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    internal interface IReportGenerator<T>
    {
        ReportFile GetCsvReport(string reportName, IEnumerable<T> reportData);

        IReportPolicy<T> ReportPolicy { get; }
    }
}
