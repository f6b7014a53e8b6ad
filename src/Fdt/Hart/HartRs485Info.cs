using System;

namespace Fdt.Hart
{
    /// <summary>
    /// Identifies the HART RS485 protocol.
    /// </summary>
    public static class HartRs485Info
    {
        /// <summary>
        /// The protocol id of HART RS485.
        /// </summary>
        public static readonly Guid ProtocolId = new Guid("58001A08-C178-4A59-A76B-9EF9111CB83D");
    }
}
