using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// The answer to a HART disconnect request.
    /// </summary>
    public class HartDisconnectResponse : DisconnectResponse
    {
        /// <summary>
        /// Creates the object for the given connection.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        public HartDisconnectResponse(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }

        /// <summary>
        /// The connection.
        /// </summary>
        public Guid CommunicationReference { get; private set; }
    }
}
