// Stand-in for the property bag helpers of the NationalInstruments.MessageBus library.
using NationalInstruments.SystemApi;

namespace NationalInstruments.MessageBus
{
    /// <summary>
    /// Reads values from a resource's property bag that take more than one tag.
    /// </summary>
    public static class PropertyBagExtensions
    {
        /// <summary>
        /// The model code a C Series module reports instead of <see cref="AttributeTag.ModelNumber"/>;
        /// it has no named tag.
        /// </summary>
        private static readonly AttributeTag CSeriesModuleModelCode = new AttributeTag(33837056, PropertyType.UInt32);

        /// <summary>
        /// The resource's model number: the C Series module model code when the bag holds a
        /// nonzero one, otherwise <see cref="AttributeTag.ModelNumber"/>, otherwise
        /// <paramref name="defaultValue"/>.
        /// </summary>
        /// <param name="bag">The resource's property bag.</param>
        /// <param name="defaultValue">What to return when the bag holds neither number.</param>
        /// <returns>The model number.</returns>
        public static uint GetModelNumberOrDefault(this IReadOnlyPropertyBag bag, uint defaultValue = 0)
        {
            var moduleModelCode = bag.GetPropertyOrDefault(CSeriesModuleModelCode, 0u);
            if (moduleModelCode != 0)
            {
                return moduleModelCode;
            }

            return bag.GetPropertyOrDefault(AttributeTag.ModelNumber, defaultValue);
        }
    }
}
