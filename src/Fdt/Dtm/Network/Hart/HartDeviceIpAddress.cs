namespace Fdt.Dtm.Network.Hart
{
    /// <summary>
    /// The address of a HART IP device: a HART address with host, port and IP version.
    /// </summary>
    public class HartDeviceIpAddress : HartDeviceAddress
    {
        /// <summary>
        /// The versions of the internet protocol.
        /// </summary>
        public enum IpVersion
        {
            /// <summary>
            /// IP version 4.
            /// </summary>
            IPv4,

            /// <summary>
            /// IP version 6.
            /// </summary>
            IPv6
        }

        /// <summary>
        /// Creates the address.
        /// </summary>
        /// <param name="address">The host.</param>
        /// <param name="shortTag">The short tag.</param>
        /// <param name="longTag">The long tag.</param>
        /// <param name="shortAddress">The polling address.</param>
        /// <param name="addressingMode">How the device is addressed.</param>
        /// <param name="longAddress">The unique long address.</param>
        /// <param name="ipProtocolVersion">The IP version of the host.</param>
        public HartDeviceIpAddress(string address, string shortTag, string longTag, int shortAddress, AddressingModeSelection addressingMode, HartLongAddress longAddress, IpVersion ipProtocolVersion)
            : base(shortAddress, shortTag, longTag, addressingMode, longAddress)
        {
            Address = address;
            IpProtocolVersion = ipProtocolVersion;
        }

        /// <summary>
        /// The host.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// The port, or null for the default.
        /// </summary>
        public uint? Port { get; set; }

        /// <summary>
        /// The IP version of the host.
        /// </summary>
        public IpVersion IpProtocolVersion { get; set; }
    }
}
