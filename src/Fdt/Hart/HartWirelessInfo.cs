using System;

namespace Fdt.Hart
{
    /// <summary>
    /// Identifies the HART Wireless protocol.
    /// </summary>
    public static class HartWirelessInfo
    {
        /// <summary>
        /// The protocol id of HART Wireless.
        /// </summary>
        public static readonly Guid ProtocolId = new Guid("74D29D22-F752-40EF-A747-ACA72C791155");
    }
}
