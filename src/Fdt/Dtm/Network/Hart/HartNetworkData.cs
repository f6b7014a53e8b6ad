namespace Fdt.Dtm.Network.Hart
{
    /// <summary>
    /// The network data of a HART device: its HART revision and the polling addresses in use.
    /// </summary>
    public class HartNetworkData
    {
        /// <summary>
        /// The ranges of polling addresses.
        /// </summary>
        public enum PollingAddressRangeSelection
        {
            /// <summary>
            /// No range is given.
            /// </summary>
            NoPollingAddressRange,

            /// <summary>
            /// Polling addresses 0 to 15.
            /// </summary>
            Range_0_to_15,

            /// <summary>
            /// Polling addresses 0 to 63.
            /// </summary>
            Range_0_to_63
        }

        /// <summary>
        /// Creates the network data.
        /// </summary>
        /// <param name="hartRevision">The HART revision, or null.</param>
        /// <param name="pollingAddressRange">The polling address range, or null.</param>
        public HartNetworkData(uint? hartRevision, PollingAddressRangeSelection? pollingAddressRange)
        {
            HartRevision = hartRevision;
            PollingAddressRange = pollingAddressRange;
        }

        /// <summary>
        /// The HART revision, or null.
        /// </summary>
        public uint? HartRevision { get; set; }

        /// <summary>
        /// The polling address range, or null.
        /// </summary>
        public PollingAddressRangeSelection? PollingAddressRange { get; set; }
    }
}
