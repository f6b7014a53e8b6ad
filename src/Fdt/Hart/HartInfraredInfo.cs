using System;

namespace Fdt.Hart
{
    /// <summary>
    /// Identifies the HART Infrared protocol.
    /// </summary>
    public static class HartInfraredInfo
    {
        /// <summary>
        /// The protocol id of HART Infrared.
        /// </summary>
        public static readonly Guid ProtocolId = new Guid("EF708CB7-A2A1-42AF-890C-15CEB680CC12");
    }
}
