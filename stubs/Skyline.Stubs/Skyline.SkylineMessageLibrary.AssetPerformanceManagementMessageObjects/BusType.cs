// Stand-in for this service's public data objects (NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects).
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects
{
    /// <summary>
    /// The bus an asset is connected through. The members and their numbers follow the bus type
    /// numbers the systems reports carry. In JSON it is written as its upper-case name
    /// ("PCI_PXI"); the member name ("PciPxi") and the number are read too.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BusType : uint
    {
        /// <summary>Built into the system.</summary>
        [EnumMember(Value = "BUILT_IN_SYSTEM")]
        BuiltInSystem,

        /// <summary>PCI or PXI.</summary>
        [EnumMember(Value = "PCI_PXI")]
        PciPxi,

        /// <summary>USB.</summary>
        [EnumMember(Value = "USB")]
        Usb,

        /// <summary>GPIB.</summary>
        [EnumMember(Value = "GPIB")]
        Gpib,

        /// <summary>VXI.</summary>
        [EnumMember(Value = "VXI")]
        Vxi,

        /// <summary>Serial.</summary>
        [EnumMember(Value = "SERIAL")]
        Serial,

        /// <summary>TCP/IP.</summary>
        [EnumMember(Value = "TCP_IP")]
        TcpIp,

        /// <summary>CompactRIO.</summary>
        [EnumMember(Value = "CRIO")]
        cRio,

        /// <summary>SCXI.</summary>
        [EnumMember(Value = "SCXI")]
        Scxi,

        /// <summary>CompactDAQ.</summary>
        [EnumMember(Value = "CDAQ")]
        cDaq,

        /// <summary>Switch block.</summary>
        [EnumMember(Value = "SWITCH_BLOCK")]
        SwitchBlock,

        /// <summary>SCC.</summary>
        [EnumMember(Value = "SCC")]
        Scc,

        /// <summary>FireWire.</summary>
        [EnumMember(Value = "FIRE_WIRE")]
        FireWire,

        /// <summary>An accessory.</summary>
        [EnumMember(Value = "ACCESSORY")]
        Accessory,

        /// <summary>CAN.</summary>
        [EnumMember(Value = "CAN")]
        Can,

        /// <summary>A device in a switch block.</summary>
        [EnumMember(Value = "SWITCH_BLOCK_DEVICE")]
        SwitchBlockDevice
    }
}
