using System.Collections.Generic;
using System.IO;
using CsvHelper;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Writes one header row from ReportPolicy.ReportColumns, then one row per item using
    /// ReportPolicy.ReportProperties. The two lists must line up in count and order, or the values
    /// fall under the wrong headers.
    /// </summary>
    internal class ReportGenerator<T> : IReportGenerator<T>
    {
        public ReportGenerator(IReportPolicy<T> reportPolicy)
        {
            ReportPolicy = reportPolicy;
        }

        public IReportPolicy<T> ReportPolicy { get; }

        public ReportFile GetCsvReport(string reportName, IEnumerable<T> reportData)
        {
            var content = GenerateReportContent(reportData);
            return new ReportFile(reportName, content);
        }

        /// <summary>
        /// Generates the content of a csv file for a given report.
        /// </summary>
        /// <param name="reportData">The report objects to export to csv.</param>
        /// <returns>The generated csv file as a byte array.</returns>
        private byte[] GenerateReportContent(IEnumerable<T> reportData)
        {
            // The StreamWriter uses its default UTF-8 encoding without a byte-order mark.
            var memoryStream = new MemoryStream();
            var streamWriter = new StreamWriter(memoryStream);
            using (var csvWriter = new CsvWriter(streamWriter))
            {
                AddHeader(csvWriter);

                AddContent(csvWriter, reportData);
                // The CSV writer, then the stream writer, must flush before ToArray. Otherwise
                // buffered text is missing from the bytes returned.
                csvWriter.Flush();

                streamWriter.Flush();

                memoryStream.Flush();

                // The bytes are copied out inside the using block, before disposing the CSV writer
                // closes the underlying streams.
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Adding the header line with the names of the columns described in the report policy.
        /// </summary>
        /// <param name="csvWriter">The csv writer object.</param>
        private void AddHeader(CsvWriter csvWriter)
        {
            foreach (var column in ReportPolicy.ReportColumns)
            {
                csvWriter.WriteField(column);
            }

            csvWriter.NextRecord();
        }

        private void AddContent(CsvWriter csvWriter, IEnumerable<T> reportData)
        {
            // Adding each report object as a new record. Each column is based on the getters defines in the report policy.
            foreach (var reportObject in reportData)
            {
                foreach (var reportColumn in ReportPolicy.ReportProperties)
                {
                    // Every cell goes through the column getter, which returns a string, so
                    // formatting such as dates is decided by the policy, not by CsvHelper.
                    var value = reportColumn.GetValue(reportObject);
                    csvWriter.WriteField(value);
                }
                csvWriter.NextRecord();
            }
        }
    }
}
