// Stand-in for the system API's bus type values (NationalInstruments.SystemApi).
namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// The bus a resource is connected through: the value of
    /// <see cref="AttributeTag.ProvidesBusType"/>, stored in a property bag as its
    /// <see cref="uint"/> value. Names and values match the service's own BusType, so a value or a
    /// name carries over to it unchanged.
    /// </summary>
    public enum AttrBusType : uint
    {
        /// <summary>
        /// Built into the system, such as a controller or an embedded chassis.
        /// </summary>
        BuiltInSystem = 0,

        /// <summary>
        /// PCI, PCI Express, PXI or PXI Express.
        /// </summary>
        PciPxi = 1,

        /// <summary>
        /// USB.
        /// </summary>
        Usb = 2,

        /// <summary>
        /// GPIB.
        /// </summary>
        Gpib = 3,

        /// <summary>
        /// VXI.
        /// </summary>
        Vxi = 4,

        /// <summary>
        /// A serial port.
        /// </summary>
        Serial = 5,

        /// <summary>
        /// TCP/IP.
        /// </summary>
        TcpIp = 6,

        /// <summary>
        /// A CompactRIO chassis.
        /// </summary>
        cRio = 7,

        /// <summary>
        /// An SCXI chassis.
        /// </summary>
        Scxi = 8,

        /// <summary>
        /// A CompactDAQ chassis.
        /// </summary>
        cDaq = 9,

        /// <summary>
        /// A switch block.
        /// </summary>
        SwitchBlock = 10,

        /// <summary>
        /// An SCC carrier.
        /// </summary>
        Scc = 11,

        /// <summary>
        /// FireWire.
        /// </summary>
        FireWire = 12,

        /// <summary>
        /// An accessory connected to another device.
        /// </summary>
        Accessory = 13,

        /// <summary>
        /// CAN.
        /// </summary>
        Can = 14,

        /// <summary>
        /// A switch on a switch block.
        /// </summary>
        SwitchBlockDevice = 15
    }
}
