/*
 * Creates and extends lists of property and value pairs that describe updates to an asset.
 * AddUpdate is an extension method that appends to the list it is given and returns that same
 * list, so calls can be chained.
 */
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset
{
    internal static class UpdatableAssetPropertyHelper
    {
        public static IList<KeyValuePair<UpdatableAssetProperty, object>>
            CreateSingleAssetUpdate(UpdatableAssetProperty property, object value)
        {
            return new List<KeyValuePair<UpdatableAssetProperty, object>>
            {
                new KeyValuePair<UpdatableAssetProperty, object>(property, value)
            };
        }

        public static IList<KeyValuePair<UpdatableAssetProperty, object>>
            AddUpdate(this IList<KeyValuePair<UpdatableAssetProperty, object>> list, UpdatableAssetProperty property, object value)
        {
            // Null values are skipped here, unlike in CreateSingleAssetUpdate, which adds its pair
            // whatever the value.
            if (value !=null)
            {
                list.Add(new KeyValuePair<UpdatableAssetProperty, object>(property, value));
            }
            return list;
        }
    }
}
