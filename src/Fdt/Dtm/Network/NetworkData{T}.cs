namespace Fdt.Dtm.Network
{
    /// <summary>
    /// An item of network data, holding the protocol specific data.
    /// </summary>
    /// <typeparam name="T">The type of the protocol specific data.</typeparam>
    public class NetworkData<T> : NetworkDataItem
    {
        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="number">The number of the item.</param>
        /// <param name="protocolSpecificNetworkData">The protocol specific data.</param>
        public NetworkData(int number, T protocolSpecificNetworkData)
        {
            Number = number;
            ProtocolSpecificNetworkData = protocolSpecificNetworkData;
        }

        /// <summary>
        /// The number of the item.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// The protocol specific data.
        /// </summary>
        public T ProtocolSpecificNetworkData { get; private set; }
    }
}
