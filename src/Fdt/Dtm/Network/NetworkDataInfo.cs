using System;

namespace Fdt.Dtm.Network
{
    /// <summary>
    /// The network data of a device in a protocol.
    /// </summary>
    public class NetworkDataInfo
    {
        /// <summary>
        /// Creates network data info for a protocol; the items are set afterwards.
        /// </summary>
        /// <param name="protocolId">The protocol of the network data.</param>
        /// <param name="readOnly">True when the network data may not be changed.</param>
        public NetworkDataInfo(Guid protocolId, bool readOnly)
        {
            ProtocolId = protocolId;
            ReadOnly = readOnly;
        }

        /// <summary>
        /// The protocol of the network data.
        /// </summary>
        public Guid ProtocolId { get; private set; }

        /// <summary>
        /// True when the network data may not be changed.
        /// </summary>
        public bool ReadOnly { get; private set; }

        /// <summary>
        /// The network data items.
        /// </summary>
        public FdtList<NetworkDataItem> NetworkDataItems { get; set; }

        /// <summary>
        /// Throws when the network data info cannot be used: it holds no item, or a null one.
        /// </summary>
        /// <exception cref="InvalidOperationException">The network data info cannot be used.</exception>
        public void Verify()
        {
            if (NetworkDataItems == null || NetworkDataItems.Count == 0)
            {
                throw new InvalidOperationException("The network data info holds no network data item.");
            }
            if (NetworkDataItems.Contains(null))
            {
                throw new InvalidOperationException("The network data info holds a null network data item.");
            }
        }
    }
}
