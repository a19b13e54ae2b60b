// Stand-in for the system API's read-only property bag (NationalInstruments.SystemApi).
using System.Collections.Generic;

namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// The properties of one hardware resource, keyed by <see cref="AttributeTag"/>.
    /// </summary>
    public interface IReadOnlyPropertyBag
    {
        /// <summary>
        /// The tags the bag holds a value for.
        /// </summary>
        IEnumerable<AttributeTag> AttributeTags { get; }

        /// <summary>
        /// Whether the bag holds a value for the tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>True when the bag holds a value for the tag.</returns>
        bool ContainsProperty(AttributeTag tag);

        /// <summary>
        /// The value the bag holds for the tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>The value.</returns>
        /// <exception cref="KeyNotFoundException">The bag holds no value for the tag.</exception>
        object GetProperty(AttributeTag tag);

        /// <summary>
        /// The value the bag holds for the tag as a <typeparamref name="T"/>, or
        /// <paramref name="defaultValue"/> when it holds none. A number of another numeric type is
        /// converted; a value that cannot be read as a <typeparamref name="T"/> throws
        /// <see cref="System.InvalidCastException"/>.
        /// </summary>
        /// <typeparam name="T">The type to read the value as.</typeparam>
        /// <param name="tag">The tag.</param>
        /// <param name="defaultValue">What to return when the bag holds no value for the tag.</param>
        /// <returns>The value or the default.</returns>
        T GetPropertyOrDefault<T>(AttributeTag tag, T defaultValue);
    }
}
