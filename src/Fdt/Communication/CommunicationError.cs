namespace Fdt.Communication
{
    /// <summary>
    /// A failure reported in place of a communication response.
    /// </summary>
    public class CommunicationError
    {
        /// <summary>
        /// Creates the error.
        /// </summary>
        /// <param name="error">What failed.</param>
        /// <param name="tag">The system GUI label of the device.</param>
        public CommunicationError(CommunicationErrors error, string tag)
        {
            Error = error;
            DtmSystemGuiLabel = tag;
        }

        /// <summary>
        /// What failed.
        /// </summary>
        public CommunicationErrors Error { get; private set; }

        /// <summary>
        /// The system GUI label of the device.
        /// </summary>
        public string DtmSystemGuiLabel { get; private set; }

        /// <summary>
        /// The protocol's error code, or null.
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// A description of the error, or null.
        /// </summary>
        public string ErrorDescriptor { get; set; }
    }
}
