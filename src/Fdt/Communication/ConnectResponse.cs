namespace Fdt.Communication
{
    /// <summary>
    /// The answer to a connect request. The protocol specific class derives from it.
    /// </summary>
    public abstract class ConnectResponse
    {
    }
}
