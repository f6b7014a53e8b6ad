namespace Fdt.Dtm.Channels
{
    /// <summary>
    /// The channels of a module.
    /// </summary>
    public class ModuleChannelGroup : ChannelItem
    {
        /// <summary>
        /// The channels and groups of the module.
        /// </summary>
        public FdtList<ChannelItem> ChannelItems { get; set; }
    }
}
