namespace Fdt.Communication.Hart
{
    /// <summary>
    /// A HART command sent to a device.
    /// </summary>
    public class HartTransactionRequest : TransactionRequest
    {
        /// <summary>
        /// Creates the request for a command.
        /// </summary>
        /// <param name="commandNumber">The HART command number.</param>
        public HartTransactionRequest(byte commandNumber)
        {
            CommandNumber = commandNumber;
        }

        /// <summary>
        /// The HART command number.
        /// </summary>
        public byte CommandNumber { get; private set; }

        /// <summary>
        /// The data bytes of the command, or null.
        /// </summary>
        public byte[] CommunicationData { get; set; }
    }
}
