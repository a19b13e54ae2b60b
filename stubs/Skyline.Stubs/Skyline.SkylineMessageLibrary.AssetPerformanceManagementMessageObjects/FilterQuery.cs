// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// One condition of a <see cref="QueryAssetsFilter"/>: the field it is about, the value to
    /// compare with and how to compare. In JSON: {"Key": "SerialNumber", "Value": "01ABCDEF",
    /// "Operation": "Equals"}.
    /// </summary>
    /// <typeparam name="TValue">The type of the field's value.</typeparam>
    public class FilterQuery<TValue>
    {
        /// <summary>
        /// Creates an empty condition, to be filled in by its properties.
        /// </summary>
        public FilterQuery()
        {
        }

        /// <summary>
        /// Creates a condition.
        /// </summary>
        /// <param name="key">The name of the field the condition is about.</param>
        /// <param name="value">The value to compare the field with.</param>
        /// <param name="operation">How to compare.</param>
        public FilterQuery(string key, TValue value, QueryOperator operation)
        {
            Key = key;
            Value = value;
            Operation = operation;
        }

        /// <summary>
        /// The name of the field the condition is about. Each condition of a
        /// <see cref="QueryAssetsFilter"/> names the field it expects; one with another key is
        /// not applied.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The value to compare the field with.
        /// </summary>
        public TValue Value { get; set; }

        /// <summary>
        /// How to compare the field with the value.
        /// </summary>
        public QueryOperator Operation { get; set; }
    }
}
