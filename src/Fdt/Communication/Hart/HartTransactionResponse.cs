using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// The answer of a HART device to a command.
    /// </summary>
    public class HartTransactionResponse : TransactionResponse
    {
        /// <summary>
        /// Creates an empty response, to be filled when the response document has arrived.
        /// </summary>
        public HartTransactionResponse()
        {
        }

        /// <summary>
        /// Creates the response.
        /// </summary>
        /// <param name="communicationReference">The connection the response came over.</param>
        /// <param name="commandNumber">The HART command number.</param>
        /// <param name="burstFrame">True when the device sent the response unasked.</param>
        /// <param name="status">The status bytes of the response.</param>
        public HartTransactionResponse(Guid communicationReference, byte commandNumber, bool burstFrame, HartStatus status)
        {
            CommunicationReference = communicationReference;
            CommandNumber = commandNumber;
            BurstFrame = burstFrame;
            Status = status;
        }

        /// <summary>
        /// The HART command number.
        /// </summary>
        public byte CommandNumber { get; private set; }

        /// <summary>
        /// True when the device sent the response unasked.
        /// </summary>
        public bool BurstFrame { get; private set; }

        /// <summary>
        /// The status bytes of the response.
        /// </summary>
        public HartStatus Status { get; private set; }

        /// <summary>
        /// The data bytes of the response, or null.
        /// </summary>
        public byte[] CommunicationData { get; set; }
    }
}
