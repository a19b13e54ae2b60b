// Stand-in for the system API's property value types (NationalInstruments.SystemApi).
namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// The type of the values an <see cref="AttributeTag"/> holds. A property bag stores each value
    /// as the CLR type named here.
    /// </summary>
    public enum PropertyType
    {
        /// <summary>
        /// The tag declares no type; values are kept as they are given.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// <see cref="bool"/> values.
        /// </summary>
        Boolean,

        /// <summary>
        /// <see cref="int"/> values.
        /// </summary>
        Int32,

        /// <summary>
        /// <see cref="uint"/> values.
        /// </summary>
        UInt32,

        /// <summary>
        /// <see cref="double"/> values.
        /// </summary>
        Double,

        /// <summary>
        /// <see cref="string"/> values.
        /// </summary>
        String,

        /// <summary>
        /// <see cref="System.DateTime"/> values, in UTC.
        /// </summary>
        DateTime
    }
}
