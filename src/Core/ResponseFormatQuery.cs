/*
 * Adds output format and destination to paging, and classifies a request as inline JSON or as a
 * CSV report.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal class ResponseFormatQuery : PaginationQuery
    {
        public const ResponseFormat DefaultResponseFormat = ResponseFormat.Json;
        public const ResponseDestination DefaultDestination = ResponseDestination.Inline;

        public ResponseFormat ResponseFormat { get; protected set; }
        public ResponseDestination Destination { get; protected set; }

        /// <summary>
        /// With no parameters given, the defaults Json and Inline make this true.
        /// </summary>
        public bool IsInlineRequest()
        {
            return Destination == ResponseDestination.Inline && ResponseFormat == ResponseFormat.Json;
        }

        /// <summary>
        /// Needs Csv with Download or FileService; other pairs, such as Inline with Csv, make both
        /// checks false.
        /// </summary>
        public bool IsReportRequest()
        {
            return (Destination == ResponseDestination.Download || Destination == ResponseDestination.FileService) && ResponseFormat == ResponseFormat.Csv;
        }

        internal override void ParseFromUri(UriTemplateMatch uri)
        {
            base.ParseFromUri(uri);

            // Base parsing runs first so Parser is set; unknown enum names make Enum.Parse throw.
            ResponseFormat = Parser.GetValueOrDefault(AssetPerformanceManagementHttpConstants.ResponseFormatQueryParameter, DefaultResponseFormat);
            Destination = Parser.GetValueOrDefault(AssetPerformanceManagementHttpConstants.ResponseDestinationQueryParameter, DefaultDestination);
        }
    }
}
