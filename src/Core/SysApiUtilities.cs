/*
 * Lists the System API attribute tags the service reads for assets and resolves an asset's model
 * number. Each tag property builds a new list on every access, so callers can modify the result
 * without affecting later reads. The model number lookup prefers the module model code and falls
 * back to the general model number.
 */
using System.Collections.Generic;
using NationalInstruments.SystemApi;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal static class SysApiUtilities
    {
        public static readonly AttributeTag CalIntTempCount = new AttributeTag (302034944);

        public static readonly AttributeTag CalIntTempName0 = new AttributeTag (302039040);

        /// <summary>
        /// Declared with an explicit unsigned 32-bit property type, which matches the uint read in
        /// the model number lookup.
        /// </summary>
        public static readonly AttributeTag CSeriesModuleModelCode = new AttributeTag (33837056,
            PropertyType.UInt32);

        public static IEnumerable<AttributeTag> FastPropertyTags
        {
            get
            {
                return new List<AttributeTag>
                {
                    AttributeTag.ItemIsDevice, AttributeTag.SupportCalAny, AttributeTag.SimulatedVirtual,
                    AttributeTag.IsPresentStatus, AttributeTag.ModelName,
                    AttributeTag.VendorName, AttributeTag.VendorNumber, AttributeTag.ModelNumber, AttributeTag.SerialNumber,
                    AttributeTag.DriverItemName0

                   , AttributeTag.SlotNumber,
                    AttributeTag.IsProductNI
                    };
            }
        }

        public static IEnumerable<AttributeTag> SlowPropertyTags
        {
            get
            {
                return new List<AttributeTag>
                {
                    AttributeTag.CalExtChecksum,
                    AttributeTag.CalExtLastLimited,
                    AttributeTag.CalExtLastTempC,
                    AttributeTag.CalExtLastTime,
                    AttributeTag.CalExtNextTime,
                    AttributeTag.CalExtRecommendedInterval,
                    AttributeTag.CalExtSupport,
                    AttributeTag.CalExtSupportsLimited,
                    AttributeTag.CalExtSupportsWrite,
                    AttributeTag.CalMiscComments,
                    AttributeTag.CalIntLastLimited,
                    AttributeTag.CalIntLastTempC,
                    AttributeTag.CalIntLastTime,
                    AttributeTag.CalIntSupport,
                    AttributeTag.SensorTempCount,
                    AttributeTag.SensorTempName0,
                    AttributeTag.SensorTempReading0
                };
            }
        }

        public static uint GetModelNumberOrDefault(this IReadOnlyPropertyBag assetBag, uint defaultValue = 0)
        {
            // A nonzero module code wins even when a model number is also present. defaultValue
            // does not apply here; this lookup defaults to 0.
            var moduleModelCode = assetBag.GetPropertyOrDefault(CSeriesModuleModelCode, 0u);
            // Zero means the module code is absent or unset.
            if (moduleModelCode == 0)
            {
                // If the module code reads as 0, the result comes from the model number lookup,
                // which is given defaultValue as its default. For example, a module code of 0 with
                // a model number of 5 returns 5.
                moduleModelCode = assetBag.GetPropertyOrDefault(AttributeTag.ModelNumber, defaultValue);
            }

            return moduleModelCode;
        }
    }
}
