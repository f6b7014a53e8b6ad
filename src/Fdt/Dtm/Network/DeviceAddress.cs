namespace Fdt.Dtm.Network
{
    /// <summary>
    /// An address of a device. DeviceAddress&lt;T&gt; holds the protocol specific address.
    /// </summary>
    public abstract class DeviceAddress
    {
    }
}
