namespace Fdt.Dtm.Network
{
    /// <summary>
    /// An address of a device, holding the protocol specific address.
    /// </summary>
    /// <typeparam name="T">The type of the protocol specific address.</typeparam>
    public class DeviceAddress<T> : DeviceAddress
    {
        /// <summary>
        /// The protocol specific address.
        /// </summary>
        public T ProtocolSpecificDeviceAddress { get; set; }
    }
}
