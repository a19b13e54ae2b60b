/*
 * Builds a semicolon-separated asset identifier from model, serial, vendor and bus type values.
 * The values come either one at a time through chainable With methods or all at once from a
 * property bag. Each call returns the same builder, so later calls overwrite earlier values, and
 * FromPropertyBag replaces every field. Build validates the collected values and throws
 * InvalidOperationException listing all of them when the serial, model or vendor is missing;
 * otherwise it joins four parts in a fixed order.
 */
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.SystemApi;
using System;
using System.Globalization;
using System.Text;
using static NationalInstruments.Skyline.AssetPerformanceManagement.Core.SysApiUtilities;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset
{
    internal class AssetIdentifierBuilder
    {
        private const char Separator = ';';

        /// <summary>
        /// Zero means there is no model number, and Build then uses _modelName instead.
        /// </summary>
        private uint _modelNumber;
        private string _modelName;
        private string _serialNumber;
        /// <summary>
        /// Zero means there is no vendor number, and Build then uses _vendorName instead.
        /// </summary>
        private uint _vendorNumber;
        private string _vendorName;
        private AttrBusType _busType;

        internal AssetIdentifierBuilder()
        {

        }

        public string Build()
        {
            if (IsValidAssetIdentifier)
            {
                // Numbers are formatted with the invariant culture; for example, model 0 with name
                // "X", serial "123", vendor 4243 and a bus type whose value is 1 gives
                // "X;123;4243;1".
                return string.Join(
                    Separator.ToString(CultureInfo.InvariantCulture),
                    _modelNumber == 0 ? _modelName : _modelNumber.ToString(CultureInfo.InvariantCulture),
                    _serialNumber,
                    _vendorNumber == 0 ? _vendorName : _vendorNumber.ToString(CultureInfo.InvariantCulture),
                    (UInt32)_busType);
            }

            // This is reached only when a required part is missing, and the message lists every
            // field, including the empty ones.
            throw new InvalidOperationException(BuildErrorMessage());
        }

        private bool IsValidAssetIdentifier
        {
            get
            {
                // A model and a vendor each need a nonzero number or a non-empty name; when both
                // are set, Build uses the number.
                return
                    SerialNumberIsValid(_serialNumber) &&
                    (_modelNumber > 0 || !string.IsNullOrEmpty(_modelName)) &&
                    (_vendorNumber > 0 || !string.IsNullOrEmpty(_vendorName));
            }
        }

        private bool SerialNumberIsValid(string serialNumber)
        {
            // This rejects a serial that is null, empty or whitespace only, and also the literal
            // "0".
            return !string.IsNullOrWhiteSpace(_serialNumber) && !serialNumber.Equals("0");
        }

        private string BuildErrorMessage()
        {
            StringBuilder errorMessage = new StringBuilder("Invalid values for creating an asset identifier: ");
            errorMessage.Append(string.Format("modelNumber: {0}, ", _modelNumber));
            errorMessage.Append("modelName: " + _modelName + ", ");
            errorMessage.Append("serialNumber: " + _serialNumber + ", ");
            errorMessage.Append(string.Format("vendorNumber: {0}, ", _vendorNumber));
            errorMessage.Append("vendorName: " + _vendorName + ", ");
            errorMessage.Append(string.Format("busType: {0}.", _busType));

            return errorMessage.ToString();
        }

        public AssetIdentifierBuilder FromPropertyBag(IReadOnlyPropertyBag assetBag)
        {
            // Every field is overwritten, and missing properties default to 0 or an empty string,
            // so an incomplete bag fails only later, in Build.
            _modelNumber = assetBag.GetModelNumberOrDefault(0);
            _modelName = assetBag.GetPropertyOrDefault(AttributeTag.ModelName, string.Empty);
            _serialNumber = assetBag.GetPropertyOrDefault(AttributeTag.SerialNumber, string.Empty);
            _vendorNumber = assetBag.GetPropertyOrDefault(AttributeTag.VendorNumber, 0u);
            _vendorName = assetBag.GetPropertyOrDefault(AttributeTag.VendorName, string.Empty);
            // Read as uint, the enum's underlying type, then cast to the enum.
            _busType = (AttrBusType)assetBag.GetPropertyOrDefault(AttributeTag.ProvidesBusType, 0u);
            return this;
        }

        /// <summary>
        /// Each With method overwrites one field and returns this builder for chaining; nothing is
        /// checked until Build is called.
        /// </summary>
        public AssetIdentifierBuilder WithModelNumber(uint modelNumber)
        {
            _modelNumber = modelNumber;
            return this;
        }

        public AssetIdentifierBuilder WithModelName(string modelName)
        {
            _modelName = modelName;
            return this;
        }

        public AssetIdentifierBuilder WithSerialNumber(string serialNumber)
        {
            _serialNumber = serialNumber;
            return this;
        }

        public AssetIdentifierBuilder WithVendorNumber(uint vendorNumber)
        {
            _vendorNumber = vendorNumber;
            return this;
        }

        public AssetIdentifierBuilder WithVendorName(string vendorName)
        {
            _vendorName = vendorName;
            return this;
        }

        public AssetIdentifierBuilder WithBusType(AttrBusType busType)
        {
            _busType = busType;
            return this;
        }
    }
}
