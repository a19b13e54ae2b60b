namespace NationalInstruments.Skyline.AssetPerformanceManagement.Report
{
    /// <summary>
    /// Represents the name and the content of a downloadable file.
    /// </summary>
    internal class ReportFile
    {
        /// <summary>
        /// Holds the file name and CSV bytes produced by a report generator.
        /// </summary>
        public ReportFile(string name, byte[] content)
        {
            Name = name;
            Content = content;
        }

        public string Name { get; }

        public byte[] Content { get; }
    }
}
