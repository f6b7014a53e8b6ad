namespace Fdt.Communication
{
    /// <summary>
    /// A request sent to a device over an open connection. The protocol specific class derives from it.
    /// </summary>
    public abstract class TransactionRequest
    {
    }
}
