using System;

namespace Fdt.Communication
{
    /// <summary>
    /// The answer of a device to a transaction request. The protocol specific class derives from it.
    /// </summary>
    public abstract class TransactionResponse
    {
        /// <summary>
        /// The connection the response came over.
        /// </summary>
        public Guid CommunicationReference { get; protected set; }
    }
}
