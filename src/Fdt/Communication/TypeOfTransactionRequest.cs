namespace Fdt.Communication
{
    /// <summary>
    /// The kinds of document that ask for a transaction.
    /// </summary>
    public enum TypeOfTransactionRequest
    {
        /// <summary>
        /// An ordinary request.
        /// </summary>
        TransactionRequest,

        /// <summary>
        /// A subscription.
        /// </summary>
        SubscribeRequest
    }
}
