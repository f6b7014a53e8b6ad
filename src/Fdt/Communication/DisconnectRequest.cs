namespace Fdt.Communication
{
    /// <summary>
    /// Asks to close a connection to a device. The protocol specific class derives from it.
    /// </summary>
    public abstract class DisconnectRequest
    {
    }
}
