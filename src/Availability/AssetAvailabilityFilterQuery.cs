using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability
{
    /// <summary>
    /// Object that contains the filter query parameters for GET availability summaries/time info
    /// of assets
    /// </summary>
    internal class AssetAvailabilityFilterQuery : BaseQuery
    {
        /// <summary>
        /// The start time to process
        /// </summary>
        public DateTime StartDate { get; protected set; }

        /// <summary>
        /// The end time to process
        /// </summary>
        public DateTime EndDate { get; protected set; }

        /// <summary>
        /// The time granularity we want (weekly, monthly, quarterly, yearly)
        /// </summary>
        public AssetAvailabilityGranularity Granularity { get; protected set; }

        /// <summary>
        /// Parses the query arguments from the URI
        /// </summary>
        /// <param name="uri">uri from which to parse the arguments</param>
        internal override void ParseFromUri(System.UriTemplateMatch uri)
        {
            // The base class runs first because it sets up the Parser used below.
            base.ParseFromUri(uri);

            // Default range: from midnight on the first of the current month, taken in UTC, up to
            // now. For example, on the 17th of a month the range runs from the 1st at 00:00 to the
            // current time. Both ends are then converted to local time.
            var today = DateTime.UtcNow;
            var startDefaultValue = new DateTime(today.Year, today.Month, 1);
            StartDate = Parser.GetValueOrDefault("startDate", startDefaultValue).ConvertToLocalTime();
            EndDate = Parser.GetValueOrDefault("endDate", today).ConvertToLocalTime();
            // Weekly granularity is used when the query gives none.
            Granularity = Parser.GetValueOrDefault("granularity", AssetAvailabilityGranularity.Week);
        }
    }
}
