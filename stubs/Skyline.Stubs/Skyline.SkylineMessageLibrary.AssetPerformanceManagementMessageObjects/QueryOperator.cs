// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// How a <see cref="FilterQuery{TValue}"/> compares an asset's field with its value.
    /// </summary>
    /// <remarks>
    /// In JSON a value is written by its name and read by its name, without regard to case, or by
    /// its number.
    /// </remarks>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueryOperator
    {
        /// <summary>The field equals the value.</summary>
        Equals = 0,

        /// <summary>The field does not equal the value.</summary>
        DoesNotEqual = 1,

        /// <summary>The field contains the value.</summary>
        Contains = 2,

        /// <summary>The field does not contain the value.</summary>
        DoesNotContain = 3,

        /// <summary>The field is greater than the value.</summary>
        GreaterThan = 4,

        /// <summary>The field is greater than or equal to the value.</summary>
        GreaterThanOrEqual = 5,

        /// <summary>The field is less than the value.</summary>
        LessThan = 6,

        /// <summary>The field is less than or equal to the value.</summary>
        LessThanOrEqual = 7
    }
}
