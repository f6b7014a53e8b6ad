using System;

namespace Fdt.Communication
{
    /// <summary>
    /// Asks to open a connection to a device. The protocol specific class derives from it.
    /// </summary>
    public abstract class ConnectRequest
    {
        /// <summary>
        /// Creates the request for the given protocol.
        /// </summary>
        /// <param name="protocolId">The protocol of the connection.</param>
        protected ConnectRequest(Guid protocolId)
        {
            ProtocolId = protocolId;
        }

        /// <summary>
        /// The protocol of the connection.
        /// </summary>
        public Guid ProtocolId { get; private set; }
    }
}
