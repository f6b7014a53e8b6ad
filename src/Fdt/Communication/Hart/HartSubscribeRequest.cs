using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// Asks a HART device for its burst data.
    /// </summary>
    public class HartSubscribeRequest : SubscribeRequest
    {
        /// <summary>
        /// Creates the object for the given connection.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        public HartSubscribeRequest(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }

        /// <summary>
        /// The connection.
        /// </summary>
        public Guid CommunicationReference { get; private set; }
    }
}
