using System;
using Fdt.Dtm.Network.Hart;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// The answer to a HART connect request.
    /// </summary>
    public class HartConnectResponse : ConnectResponse
    {
        /// <summary>
        /// Creates the response.
        /// </summary>
        /// <param name="communicationReference">The connection that was opened.</param>
        /// <param name="preambleCount">The number of preambles used.</param>
        /// <param name="primaryMaster">True when talking as primary master.</param>
        /// <param name="address">The address of the device.</param>
        public HartConnectResponse(Guid communicationReference, int preambleCount, bool primaryMaster, HartDeviceAddress address)
        {
            CommunicationReference = communicationReference;
            PreambleCount = preambleCount;
            PrimaryMaster = primaryMaster;
            Address = address;
        }

        /// <summary>
        /// The connection that was opened.
        /// </summary>
        public Guid CommunicationReference { get; private set; }

        /// <summary>
        /// The number of preambles used.
        /// </summary>
        public int PreambleCount { get; private set; }

        /// <summary>
        /// True when talking as primary master.
        /// </summary>
        public bool PrimaryMaster { get; private set; }

        /// <summary>
        /// The address of the device.
        /// </summary>
        public HartDeviceAddress Address { get; private set; }
    }
}
