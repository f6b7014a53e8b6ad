using System;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// The answer to a HART subscribe request.
    /// </summary>
    public class HartSubscribeResponse : SubscribeResponse
    {
        /// <summary>
        /// Creates the response.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        /// <param name="burstModeDetected">True when the device is in burst mode.</param>
        public HartSubscribeResponse(Guid communicationReference, bool burstModeDetected)
        {
            CommunicationReference = communicationReference;
            BurstModeDetected = burstModeDetected;
        }

        /// <summary>
        /// The connection.
        /// </summary>
        public Guid CommunicationReference { get; private set; }

        /// <summary>
        /// True when the device is in burst mode.
        /// </summary>
        public bool BurstModeDetected { get; private set; }
    }
}
