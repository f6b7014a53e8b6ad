namespace Fdt.Communication
{
    /// <summary>
    /// The kinds of document that answer a transaction request.
    /// </summary>
    public enum TypeOfTransactionResponse
    {
        /// <summary>
        /// An ordinary response.
        /// </summary>
        TransactionResponse,

        /// <summary>
        /// Data the device sent unasked.
        /// </summary>
        BurstTransactionResponse,

        /// <summary>
        /// The end of a subscription.
        /// </summary>
        AbortTransactionResponse,

        /// <summary>
        /// A communication error.
        /// </summary>
        Error
    }
}
