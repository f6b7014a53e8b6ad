using System;

namespace Fdt.Hart
{
    /// <summary>
    /// Identifies the HART IP protocol.
    /// </summary>
    public static class HartIpInfo
    {
        /// <summary>
        /// The protocol id of HART IP.
        /// </summary>
        public static readonly Guid ProtocolId = new Guid("D122D172-F0C7-4B03-965B-512CD4C0871E");
    }
}
