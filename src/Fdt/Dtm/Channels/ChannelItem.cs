namespace Fdt.Dtm.Channels
{
    /// <summary>
    /// An item of a device's channels: a communication channel or a group of items.
    /// </summary>
    public abstract class ChannelItem
    {
    }
}
