using System;

namespace Fdt.Hart
{
    /// <summary>
    /// Identifies the HART FSK protocol.
    /// </summary>
    public static class HartFskInfo
    {
        /// <summary>
        /// The protocol id of HART FSK.
        /// </summary>
        public static readonly Guid ProtocolId = new Guid("98503B8F-0FFB-4EB7-BB67-F4D6BD16DB8D");
    }
}
