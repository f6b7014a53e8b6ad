namespace Fdt.Dtm.Network.Hart
{
    /// <summary>
    /// The address of a WirelessHART device: a HART address with the network id.
    /// </summary>
    public class HartDeviceWirelessAddress : HartDeviceAddress
    {
        /// <summary>
        /// Creates the address.
        /// </summary>
        /// <param name="shortTag">The short tag.</param>
        /// <param name="longTag">The long tag.</param>
        /// <param name="shortAddress">The polling address.</param>
        /// <param name="addressingMode">How the device is addressed.</param>
        /// <param name="longAddress">The unique long address.</param>
        public HartDeviceWirelessAddress(string shortTag, string longTag, int shortAddress, AddressingModeSelection addressingMode, HartLongAddress longAddress)
            : base(shortAddress, shortTag, longTag, addressingMode, longAddress)
        {
        }

        /// <summary>
        /// The id of the wireless network, or null.
        /// </summary>
        public ushort? NetworkID { get; set; }
    }
}
