using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// The answer to a HART unsubscribe request.
    /// </summary>
    public class HartUnsubscribeResponse : UnsubscribeResponse
    {
        /// <summary>
        /// Creates the object for the given connection.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        public HartUnsubscribeResponse(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }

        /// <summary>
        /// The connection.
        /// </summary>
        public Guid CommunicationReference { get; private set; }
    }
}
