namespace Fdt.Communication
{
    /// <summary>
    /// Asks for the data a device sends unasked. The protocol specific class derives from it.
    /// </summary>
    public abstract class SubscribeRequest
    {
    }
}
