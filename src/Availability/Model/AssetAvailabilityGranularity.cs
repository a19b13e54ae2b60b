/*
 * Lists the asset availability granularity choices: none, weekly or monthly.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model
{
    internal enum AssetAvailabilityGranularity
    {
        None,
        Week,
        Month
    }
}
