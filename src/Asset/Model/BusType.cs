using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;
using System.Runtime.Serialization;
using NationalInstruments.Skyline.AssetPerformanceManagement.Availability.Model;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model
{
    /// <summary>
    /// Defines how a BusType should be serialized when used with the json serializer.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BusType : uint
    {
        /// <summary>
        /// The built in system like an osci chassis.
        /// </summary>
        [EnumMember(Value = "BUILT_IN_SYSTEM")]
        BuiltInSystem,

        /// <summary>
        /// The pci or pci-express bus.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pxi")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pci")]
        [EnumMember(Value = "PCI_PXI")]
        PciPxi,

        /// <summary>
        /// The USB bus.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Usb")]
        [EnumMember(Value = "USB")]
        Usb,

        /// <summary>
        /// GPIB bus
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Gpib")]
        [EnumMember(Value = "GPIB")]
        Gpib,

        /// <summary>
        /// VXI Bus
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vxi")]
        [EnumMember(Value = "VXI")]
        Vxi,

        /// <summary>
        /// The serial bus.
        /// </summary>
        [EnumMember(Value = "SERIAL")]
        Serial,

        /// <summary>
        /// TCP/IP bus.
        /// </summary>
        [EnumMember(Value = "TCP_IP")]
        TcpIp,

        /// <summary>
        /// CRIO Chassis.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "c")]
        [EnumMember(Value = "CRIO")]
        cRio,

        /// <summary>
        /// Scxi Chassis.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Scxi")]
        [EnumMember(Value = "SCXI")]
        Scxi,

        /// <summary>
        /// CDaq Chassis.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Daq")]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "c")]
        [EnumMember(Value = "CDAQ")]
        cDaq,

        /// <summary>
        /// The switch block [Not Currently Used].
        /// </summary>
        [EnumMember(Value = "SWITCH_BLOCK")]
        SwitchBlock,

        /// <summary>
        /// C Series Chassis.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Scc")]
        [EnumMember(Value = "SCC")]
        Scc,

        /// <summary>
        /// The fire wire interface.
        /// </summary>
        [EnumMember(Value = "FIRE_WIRE")]
        FireWire,

        /// <summary>
        /// The accessory interface.
        /// </summary>
        [EnumMember(Value = "ACCESSORY")]
        Accessory,

        /// <summary>
        /// The CAN interface.
        /// </summary>
        [EnumMember(Value = "CAN")]
        Can,

        /// <summary>
        /// The switch on a switch block.
        /// [Not Currently Used]
        /// </summary>
        [EnumMember(Value = "SWITCH_BLOCK_DEVICE")]
        SwitchBlockDevice
    }
}
