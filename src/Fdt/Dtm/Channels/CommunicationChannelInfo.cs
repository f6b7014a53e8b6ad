namespace Fdt.Dtm.Channels
{
    /// <summary>
    /// The communication channels of a device.
    /// </summary>
    public class CommunicationChannelInfo
    {
        /// <summary>
        /// The channels and groups of the device.
        /// </summary>
        public FdtList<ChannelItem> ChannelItems { get; set; }
    }
}
