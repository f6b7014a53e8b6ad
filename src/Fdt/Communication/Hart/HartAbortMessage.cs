using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// Tells that a HART connection or transaction was aborted.
    /// </summary>
    public class HartAbortMessage : AbortMessage
    {
        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        /// <param name="details">Why it was aborted.</param>
        public HartAbortMessage(Guid communicationReference, FdtList<AbortDetails> details)
        {
            CommunicationReference = communicationReference;
            Details = details;
        }

        /// <summary>
        /// The connection.
        /// </summary>
        public Guid CommunicationReference { get; private set; }

        /// <summary>
        /// Why it was aborted.
        /// </summary>
        public FdtList<AbortDetails> Details { get; private set; }
    }
}
