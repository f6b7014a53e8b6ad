using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// Asks to close a connection to a HART device.
    /// </summary>
    public class HartDisconnectRequest : DisconnectRequest
    {
        /// <summary>
        /// Creates the request for the given connection.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        public HartDisconnectRequest(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }

        /// <summary>
        /// The connection.
        /// </summary>
        public Guid CommunicationReference { get; private set; }

        /// <summary>
        /// True when the transactions still pending are aborted, as when an Abort came in place of
        /// the request.
        /// </summary>
        public bool AbortPendingTransactions { get; set; }
    }
}
