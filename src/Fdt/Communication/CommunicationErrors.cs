namespace Fdt.Communication
{
    /// <summary>
    /// The kinds of communication error. The names are those of the XML, which writes them with a
    /// lower case first letter.
    /// </summary>
    public enum CommunicationErrors
    {
        /// <summary>
        /// The cause is not known.
        /// </summary>
        unknownError,

        /// <summary>
        /// The device did not answer in time.
        /// </summary>
        timeout
    }
}
