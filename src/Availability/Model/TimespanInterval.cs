/*
 * Holds a named, immutable time span. Both dates pass through ConvertToUniversalTime at
 * construction, so the stored values are already normalized.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model
{
    internal class TimespanInterval
    {
        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
        public string Name { get; }

        public TimespanInterval(DateTime startDate, DateTime endDate, string name)
        {
            StartDate = startDate.ConvertToUniversalTime();
            EndDate = endDate.ConvertToUniversalTime();
            Name = name;
        }
    }
}
