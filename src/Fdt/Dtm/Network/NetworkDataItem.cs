namespace Fdt.Dtm.Network
{
    /// <summary>
    /// An item of network data. NetworkData&lt;T&gt; holds the protocol specific data.
    /// </summary>
    public abstract class NetworkDataItem
    {
    }
}
