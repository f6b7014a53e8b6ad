namespace Fdt.Communication
{
    /// <summary>
    /// The answer to a disconnect request. The protocol specific class derives from it.
    /// </summary>
    public abstract class DisconnectResponse
    {
    }
}
