namespace Fdt.Dtm.Network.Hart
{
    /// <summary>
    /// The five byte unique address of a HART device.
    /// </summary>
    public class HartLongAddress
    {
        /// <summary>
        /// Creates an all zero address.
        /// </summary>
        public HartLongAddress()
        {
        }

        /// <summary>
        /// Creates the address from its five bytes.
        /// </summary>
        public HartLongAddress(byte address1, byte address2, byte address3, byte address4, byte address5)
        {
            Address1 = address1;
            Address2 = address2;
            Address3 = address3;
            Address4 = address4;
            Address5 = address5;
        }

        /// <summary>
        /// The first byte, the manufacturer id.
        /// </summary>
        public byte Address1 { get; set; }

        /// <summary>
        /// The second byte, the device type.
        /// </summary>
        public byte Address2 { get; set; }

        /// <summary>
        /// The third byte.
        /// </summary>
        public byte Address3 { get; set; }

        /// <summary>
        /// The fourth byte.
        /// </summary>
        public byte Address4 { get; set; }

        /// <summary>
        /// The fifth byte.
        /// </summary>
        public byte Address5 { get; set; }
    }
}
