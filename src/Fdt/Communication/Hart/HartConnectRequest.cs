using System;
using Fdt.Dtm.Network.Hart;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// Asks to open a connection to a HART device.
    /// </summary>
    public class HartConnectRequest : ConnectRequest
    {
        /// <summary>
        /// Creates the request.
        /// </summary>
        /// <param name="protocolId">The HART protocol of the connection.</param>
        /// <param name="dtmSystemTag">The system tag of the DTM that connects.</param>
        /// <param name="address">The address of the device.</param>
        public HartConnectRequest(Guid protocolId, Guid dtmSystemTag, HartDeviceAddress address) : base(protocolId)
        {
            DtmSystemTag = dtmSystemTag;
            Address = address;
        }

        /// <summary>
        /// The system tag of the DTM that connects.
        /// </summary>
        public Guid DtmSystemTag { get; private set; }

        /// <summary>
        /// The address of the device.
        /// </summary>
        public HartDeviceAddress Address { get; private set; }

        /// <summary>
        /// The number of preambles to send, or null for the default.
        /// </summary>
        public int? PreambleCount { get; set; }

        /// <summary>
        /// True to talk as primary master, false as secondary, null for the default.
        /// </summary>
        public bool? PrimaryMaster { get; set; }
    }
}
