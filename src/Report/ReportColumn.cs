/*
 * Pairs a column header name with a function that extracts that column's text from a report row of
 * type T.
 */
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    internal class ReportColumn<T>
    {
        public ReportColumn(string name, Func<T, string> getter)
        {
            Name = name;
            GetValue = getter;
        }

        public string Name { get; }

        public Func<T, string> GetValue { get; }
    }
}
