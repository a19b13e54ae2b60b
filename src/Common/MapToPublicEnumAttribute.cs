using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Common
{
    /// <summary>
    /// Names the public enum that an internal enum is mapped to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    internal sealed class MapToPublicEnumAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapToPublicEnumAttribute"/> class.
        /// </summary>
        /// <param name="publicEnumType">The public enum type.</param>
        public MapToPublicEnumAttribute(Type publicEnumType)
        {
            PublicEnumType = publicEnumType;
        }

        /// <summary>
        /// Gets the public enum type.
        /// </summary>
        public Type PublicEnumType { get; }
    }
}
