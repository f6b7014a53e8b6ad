namespace Fdt.Communication
{
    /// <summary>
    /// Tells that a connection or transaction was aborted. The protocol specific class derives from it.
    /// </summary>
    public abstract class AbortMessage
    {
    }
}
