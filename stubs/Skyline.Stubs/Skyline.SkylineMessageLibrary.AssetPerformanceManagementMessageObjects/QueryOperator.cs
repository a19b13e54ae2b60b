// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// How a <see cref="FilterQuery{TValue}"/> compares an asset's field with its value.
    /// </summary>
    /// <remarks>
    /// There are eight comparisons. Several have more than one name, because callers spell them in
    /// different ways ("Equals", "Equal", "Is", "equalTo"); all names of one comparison have the
    /// same value, so any of them selects it. In JSON any name is read, without regard to case,
    /// and so is the number (0 Equals, 1 DoesNotEqual, 2 Contains, 3 DoesNotContain,
    /// 4 GreaterThan, 5 GreaterThanOrEqual, 6 LessThan, 7 LessThanOrEqual); a value is written
    /// with the first of these names.
    /// </remarks>
    [JsonConverter(typeof(QueryOperatorJsonConverter))]
    public enum QueryOperator
    {
        /// <summary>The field equals the value.</summary>
        Equals = 0,

        /// <summary>Another name of <see cref="Equals"/>.</summary>
        Equal = Equals,

        /// <summary>Another name of <see cref="Equals"/>.</summary>
        Is = Equals,

        /// <summary>Another name of <see cref="Equals"/>.</summary>
        equalTo = Equals,

        /// <summary>The field does not equal the value.</summary>
        DoesNotEqual = 1,

        /// <summary>Another name of <see cref="DoesNotEqual"/>.</summary>
        NotEquals = DoesNotEqual,

        /// <summary>Another name of <see cref="DoesNotEqual"/>.</summary>
        Unequal = DoesNotEqual,

        /// <summary>Another name of <see cref="DoesNotEqual"/>.</summary>
        IsNot = DoesNotEqual,

        /// <summary>Another name of <see cref="DoesNotEqual"/>.</summary>
        notEqualTo = DoesNotEqual,

        /// <summary>The field contains the value.</summary>
        Contains = 2,

        /// <summary>Another name of <see cref="Contains"/>.</summary>
        contains = Contains,

        /// <summary>The field does not contain the value.</summary>
        DoesNotContain = 3,

        /// <summary>Another name of <see cref="DoesNotContain"/>.</summary>
        NotContains = DoesNotContain,

        /// <summary>Another name of <see cref="DoesNotContain"/>.</summary>
        doesNotContain = DoesNotContain,

        /// <summary>The field is greater than the value.</summary>
        GreaterThan = 4,

        /// <summary>Another name of <see cref="GreaterThan"/>.</summary>
        greaterThan = GreaterThan,

        /// <summary>The field is greater than or equal to the value.</summary>
        GreaterThanOrEqual = 5,

        /// <summary>Another name of <see cref="GreaterThanOrEqual"/>.</summary>
        GreaterThanEquals = GreaterThanOrEqual,

        /// <summary>Another name of <see cref="GreaterThanOrEqual"/>.</summary>
        GreaterThanOrEquals = GreaterThanOrEqual,

        /// <summary>Another name of <see cref="GreaterThanOrEqual"/>.</summary>
        greaterThanEqualTo = GreaterThanOrEqual,

        /// <summary>The field is less than the value.</summary>
        LessThan = 6,

        /// <summary>Another name of <see cref="LessThan"/>.</summary>
        lessThan = LessThan,

        /// <summary>The field is less than or equal to the value.</summary>
        LessThanOrEqual = 7,

        /// <summary>Another name of <see cref="LessThanOrEqual"/>.</summary>
        LessThanEquals = LessThanOrEqual,

        /// <summary>Another name of <see cref="LessThanOrEqual"/>.</summary>
        LessThanOrEquals = LessThanOrEqual,

        /// <summary>Another name of <see cref="LessThanOrEqual"/>.</summary>
        lessThanEqualTo = LessThanOrEqual
    }
}
