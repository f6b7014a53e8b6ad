using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// Ends a HART subscription.
    /// </summary>
    public class HartUnsubscribeRequest : UnsubscribeRequest
    {
        /// <summary>
        /// Creates the object for the given connection.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        public HartUnsubscribeRequest(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }

        /// <summary>
        /// The connection.
        /// </summary>
        public Guid CommunicationReference { get; private set; }
    }
}
