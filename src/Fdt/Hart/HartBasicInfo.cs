using System;

namespace Fdt.Hart
{
    /// <summary>
    /// Identifies the HART protocol.
    /// </summary>
    public static class HartBasicInfo
    {
        /// <summary>
        /// The protocol id of HART.
        /// </summary>
        public static readonly Guid ProtocolId = new Guid("036D1498-387B-11D4-86E1-00E0987270B9");
    }
}
