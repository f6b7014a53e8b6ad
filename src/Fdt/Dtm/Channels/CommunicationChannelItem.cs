namespace Fdt.Dtm.Channels
{
    /// <summary>
    /// A communication channel, through which a gateway reaches further devices.
    /// </summary>
    public class CommunicationChannelItem : ChannelItem
    {
        /// <summary>
        /// Creates the channel.
        /// </summary>
        /// <param name="id">The id of the channel.</param>
        /// <param name="label">The label (tag) of the channel.</param>
        public CommunicationChannelItem(string id, string label)
        {
            Id = id;
            Label = label;
        }

        /// <summary>
        /// The id of the channel.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// The label (tag) of the channel.
        /// </summary>
        public string Label { get; private set; }
    }
}
