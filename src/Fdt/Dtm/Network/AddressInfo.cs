using System;

namespace Fdt.Dtm.Network
{
    /// <summary>
    /// The addresses of a device in a protocol.
    /// </summary>
    public class AddressInfo
    {
        /// <summary>
        /// Creates address info for a protocol; the addresses are set afterwards.
        /// </summary>
        /// <param name="protocolId">The protocol of the addresses.</param>
        public AddressInfo(Guid protocolId)
        {
            ProtocolId = protocolId;
        }

        /// <summary>
        /// The protocol of the addresses.
        /// </summary>
        public Guid ProtocolId { get; private set; }

        /// <summary>
        /// The addresses of the device.
        /// </summary>
        public FdtList<DeviceAddress> DeviceAddresses { get; set; }

        /// <summary>
        /// Throws when the address info cannot be used: it holds no address, or a null one.
        /// </summary>
        /// <exception cref="InvalidOperationException">The address info cannot be used.</exception>
        public void Verify()
        {
            if (DeviceAddresses == null || DeviceAddresses.Count == 0)
            {
                throw new InvalidOperationException("The address info holds no device address.");
            }
            if (DeviceAddresses.Contains(null))
            {
                throw new InvalidOperationException("The address info holds a null device address.");
            }
        }
    }
}
