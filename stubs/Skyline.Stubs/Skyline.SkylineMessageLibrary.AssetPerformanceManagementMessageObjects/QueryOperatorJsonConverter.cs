// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// Writes a <see cref="QueryOperator"/> in JSON with the first name of its comparison
    /// ("DoesNotEqual" rather than one of its other names) and reads it by any name, without
    /// regard to case, or by number.
    /// </summary>
    public class QueryOperatorJsonConverter : StringEnumConverter
    {
        private static readonly string[] ComparisonNames =
        {
            nameof(QueryOperator.Equals),
            nameof(QueryOperator.DoesNotEqual),
            nameof(QueryOperator.Contains),
            nameof(QueryOperator.DoesNotContain),
            nameof(QueryOperator.GreaterThan),
            nameof(QueryOperator.GreaterThanOrEqual),
            nameof(QueryOperator.LessThan),
            nameof(QueryOperator.LessThanOrEqual)
        };

        /// <summary>
        /// Writes the operator's first name; a number outside the comparisons is written as a
        /// number.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is QueryOperator queryOperator)
            {
                var index = (int)queryOperator;
                if (index >= 0 && index < ComparisonNames.Length)
                {
                    writer.WriteValue(ComparisonNames[index]);
                }
                else
                {
                    writer.WriteValue(index);
                }

                return;
            }

            base.WriteJson(writer, value, serializer);
        }

        /// <summary>
        /// Whether this converter handles the type: <see cref="QueryOperator"/>, nullable or not.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return (Nullable.GetUnderlyingType(objectType) ?? objectType) == typeof(QueryOperator);
        }
    }
}
